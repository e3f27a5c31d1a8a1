namespace SoltaNor.Lib.Mathematics.Operators
{
    /// <summary>
    /// Enum for the compare mode.
    /// </summary>
    public enum CompareMode
    {
        /// <summary>
        /// Member order fixes the underlying values; keep it stable.
        /// </summary>
        Less,
        LessEqual,
        Equal,
        GreaterEqual,
        Greater,
        NotEqual
    }
}
