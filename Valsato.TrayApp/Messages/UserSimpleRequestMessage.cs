namespace Valsato.TrayApp.Messages
{
    /// <summary>
    /// This message sends to UI requests to ask user about something
    /// </summary>
    internal class UserSimpleRequestMessage
    {
        /// <summary>
        /// Title of the question shown to the user.
        /// </summary>
        public string Title { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// true - yes/ok, false - no, null - cancel
        /// </summary>
        public bool? Response { get; set; }
    }
}
