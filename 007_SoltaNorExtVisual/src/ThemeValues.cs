namespace SoltaNor.Ext.Visual
{
	/// <summary>
	/// Fonts a node asks the paint properties for.
	/// </summary>
	public enum ThemeFont
	{
		Common,
		MinorLabel,
		Normal,
		Text
	}

	/// <summary>
	/// Colours a node asks the paint properties for.
	/// </summary>
	public enum ThemeColor
	{
		Line,
		LineMultiSelect,
		LineSelect,
		NodeClientText,
		NoteFill,
		Text
	}

	/// <summary>
	/// Line widths a node asks the paint properties for.
	/// </summary>
	public enum ThemeDimension
	{
		Line,
		LineSelect
	}
}
