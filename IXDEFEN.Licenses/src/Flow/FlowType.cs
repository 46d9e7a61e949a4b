namespace IXDEFEN.Licenses.Flow
{
    public enum FlowType
    {
        Activate,
        Reactivate,
        Deactivate,
    }
}
