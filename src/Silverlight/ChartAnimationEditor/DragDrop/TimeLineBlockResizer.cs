/*
 * A transparent rectangle stretched to full height gives TimeLineItem a strip that still takes
 * mouse events for resizing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace Dorlalix.P5.Silverlight.ChartAnimationEditor.DragDrop
{
	public class TimeLineBlockResizer : UserControl
	{
		public TimeLineBlockResizer()
		{
			Content = new Rectangle
			{
				Fill = new SolidColorBrush(Colors.Transparent),
				VerticalAlignment = VerticalAlignment.Stretch
			};
		}
	}
}
