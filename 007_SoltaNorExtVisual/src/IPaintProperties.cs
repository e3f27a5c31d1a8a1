/*
 * Exposes three read-only fonts and eight colour roles: node background, foreground, highlight and
 * NodeShaddow, plus selection, workspace, info background and info foreground. Each role comes as
 * a Color with a matching Brush and Pen. Keyed lookups by ThemeFont, ThemeColor and ThemeDimension
 * return fonts, colours, brushes and float dimensions.
 */
using System.Drawing;

namespace SoltaNor.Ext.Visual
{
	public interface IPaintProperties
	{
		Font Font { get; }

		Font TitleFont { get; }

		Font InfoFont { get; }

		Color NodeBackground { get; }

		Brush NodeBackgroundBrush { get; }

		Pen NodeBackgroundPen { get; }

		Color NodeForeground { get; }

		Brush NodeForegroundBrush { get; }

		Pen NodeForegroundPen { get; }

		Color NodeHighlight { get; }

		Brush NodeHighlightBrush { get; }

		Pen NodeHighlightPen { get; }

		Color NodeShaddow { get; }

		Brush NodeShaddowBrush { get; }

		Pen NodeShaddowPen { get; }

		Color Selection { get; }

		Brush SelectionBrush { get; }

		Pen SelectionPen { get; }

		Color Workspace { get; }

		Brush WorkspaceBrush { get; }

		Pen WorkspacePen { get; }

		Color InfoBackground { get; }

		Brush InfoBackgroundBrush { get; }

		Pen InfoBackgroundPen { get; }

		Color InfoForeground { get; }

		Brush InfoForegroundBrush { get; }

		Pen InfoForegroundPen { get; }

		Font GetFont(ThemeFont font);

		Color GetColor(ThemeColor color);

		Brush GetBrush(ThemeColor color);

		float GetDimension(ThemeDimension dimension);
	}
}
