namespace DatabaseViewer
{
    /// <summary>
    /// Values shared across the program.
    /// </summary>
    public static class Globals
    {
        /// <summary>
        /// The text between the bytes of a hex string, as in "FF-D8-FF".
        /// </summary>
        public const string HexByteDelimiter = "-";
    }
}
