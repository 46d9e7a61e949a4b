namespace IXDEFEN.Storage
{
    /// <summary>
    /// Marks the typed members of a service notification.
    /// </summary>
    internal interface INotification
    {
    }
}
