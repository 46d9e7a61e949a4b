namespace IXDEFEN.Licenses.Flow
{
    /// <summary>
    /// What the flow asks of the wizard next.
    /// </summary>
    public enum FlowElement
    {
        SerialNumberNotFoundRequest,
        ActivateActivityRequest,
        ActivateWebRequest,
        ActivateCompleteRequest,
        RequestFailed,
    }
}
