// Stand-in for the chart library that the editor is used with: clipping of an element to its bounds.
using System.Windows;

namespace Dorlalix.P5.Wpf.Extensions
{
	/// <summary>
	/// Обрезка элемента по его границам.
	/// </summary>
	public static class Clipping
	{
		/// <summary>
		/// Включает или выключает обрезку элемента по его границам.
		/// </summary>
		public static void SetToBounds(FrameworkElement element, bool value)
		{
			element.ClipToBounds = value;
		}
	}
}
