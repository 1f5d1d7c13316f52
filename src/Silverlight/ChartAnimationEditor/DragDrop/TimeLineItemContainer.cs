/*
 * A user control that fills its area with a transparent rectangle and has a transparent background
 * and border with zero thickness, so it takes part in layout but draws nothing visible.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace Dorlalix.P5.Silverlight.ChartAnimationEditor.DragDrop
{
    public class TimeLineItemContainer : System.Windows.Controls.UserControl
    {
        public TimeLineItemContainer()
        {
            this.Background = new SolidColorBrush(Colors.Transparent);
            this.BorderBrush = new SolidColorBrush(Colors.Transparent);
            this.BorderThickness = new Thickness(0);
            // Stretch.Fill makes the rectangle span the control's whole content area, so its
            // transparent fill covers all of it.
            this.Content = new System.Windows.Shapes.Rectangle() { Fill = new SolidColorBrush(Colors.Transparent), Stretch = Stretch.Fill, Stroke = new SolidColorBrush(Colors.Transparent) };
        }
    }
}
