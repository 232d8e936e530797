namespace Valsato.Core
{
    /// <summary>
    /// The kind of a message shown to the user.
    /// </summary>
    public enum ContextMessageType
    {
        Info,
        Warning,
        Error
    }

    /// <summary>
    /// How much a message matters.
    /// </summary>
    public enum ContextMessageLevel
    {
        Normal
    }
}
