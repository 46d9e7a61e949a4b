namespace IXDEFEN.Licenses
{
    /// <summary>
    /// Inactive (no licence, or none the server has confirmed) and Expired come from the record's
    /// dates; the others only from the licence server.
    /// </summary>
    public enum LicenseState
    {
        Inactive,
        Valid,
        Expired,
        Invalid,
        Grace,
        LimitedFunctionality,
    }
}
