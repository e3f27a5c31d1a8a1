namespace SoltaNor.Lib.Cockpit {
    /// <summary>
    /// How the numeric control shows its value.
    /// </summary>
    public enum NumericStyle {
        Slider,
        Textbox
    }
}
