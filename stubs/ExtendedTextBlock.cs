// Stand-in for the chart library that the editor is used with: a text block that can copy itself.
using System.Windows.Controls;

namespace Dorlalix.P5.Silverlight.Controls.ChartHolder
{
	/// <summary>
	/// Текстовый блок, который можно скопировать.
	/// </summary>
	public class ExtendedTextBlock : TextBlock
	{
		/// <summary>
		/// Возвращает копию текстового блока.
		/// </summary>
		public ExtendedTextBlock Clone()
		{
			return new ExtendedTextBlock { Text = Text, Foreground = Foreground, FontSize = FontSize, FontWeight = FontWeight };
		}
	}
}
