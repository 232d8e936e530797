namespace Valsato.Core
{
    /// <summary>
    /// What mode this connection works in. Normal is standard TFS discorvery model - starts by getting all the projects
    /// for the user depending on login credentials provided. Manual works from a list of project names provided through code.
    /// </summary>
    public enum ContextMode
    {
        Normal,
        /// <summary>
        /// Finds projects by discovery instead of from the signed-in user's projects or a list
        /// given in code.
        /// </summary>
        Discovery,
        Manual
    }
}
