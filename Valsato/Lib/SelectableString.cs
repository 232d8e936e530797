namespace Valsato.Lib
{
    /// <summary>
    /// A string with a tick, for check lists.
    /// </summary>
    internal class SelectableString
    {
        public string Value { get; set; }
        public bool Selected { get; set; }
    }
}
