namespace IXDEFEN.RocketApp.Commands
{
    /// <summary>
    /// Display text for a command, such as a menu title and its tooltip.
    /// </summary>
    public interface ICommandInfo
    {
        string Title { get; }
        string Description { get; }
    }
}
