using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;

namespace Dorlalix.P5.Wpf.ChartAnimationEditor.Utilities
{
	/// <summary>
	/// Provides static methods to be used when dealing with the mouse position.
	/// </summary>
	public class MouseUtilities
	{
		/// <summary>
		/// Gets the mouse's position.
		/// </summary>
		/// <param name="relativeTo">The visual that is used as the origin of the coordinate system.</param>
		public static Point GetMousePosition(Visual relativeTo)
		{
			// The cursor is read from Win32 in screen pixels, so it stays current during
			// DoDragDrop. relativeTo must be connected to a PresentationSource for
			// PointFromScreen.
			Win32Point mouse = new Win32Point();
			GetCursorPos(ref mouse);

			return relativeTo.PointFromScreen(new Point(mouse.X, mouse.Y));
		}

		private struct Win32Point
		{
			public int X;
			public int Y;
		};

		[DllImport("user32.dll")]
		private static extern bool GetCursorPos(ref Win32Point pt);

		[DllImport("user32.dll")]
		private static extern bool ScreenToClient(IntPtr hwnd, ref Win32Point pt);
	}
}
