using SoltaNor.Core;

namespace SoltaNor.Lib.Text
{
    /// <summary>
    /// Enum for text string trim mode.
    /// </summary>
    public enum StringTrimMode
    {
        /// <summary>
        /// Member order fixes the underlying values; keep it stable.
        /// </summary>
        Start,
        End,
        Both,
    }
}
