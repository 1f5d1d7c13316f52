using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Dorlalix.P5.Wpf.Controls.ChartAnimationEditor.DragDrop
{
	/// <summary>
	/// The image that follows the cursor during a drag: a rectangle of the dragged item's size,
	/// filled with a brush that shows the item.
	/// </summary>
	public class DragAdorner : Adorner
	{
		private readonly Size size;
		private readonly Brush brush;
		private double offsetLeft;
		private double offsetTop;

		/// <summary>
		/// Initializes a new instance of DragAdorner.
		/// </summary>
		public DragAdorner(UIElement adornedElement, Size size, Brush brush)
			: base(adornedElement)
		{
			this.size = size;
			this.brush = brush;
			// The adorner must not take the drag events from the elements under the cursor.
			this.IsHitTestVisible = false;
		}

		/// <summary>
		/// Places the adorner at the given offsets from the adorned element's top-left corner.
		/// </summary>
		public void SetOffsets(double left, double top)
		{
			this.offsetLeft = left;
			this.offsetTop = top;
			AdornerLayer layer = this.Parent as AdornerLayer;
			if (layer != null)
				layer.Update(this.AdornedElement);
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			drawingContext.DrawRectangle(this.brush, null, new Rect(this.size));
		}

		public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
		{
			GeneralTransformGroup result = new GeneralTransformGroup();
			result.Children.Add(base.GetDesiredTransform(transform));
			result.Children.Add(new TranslateTransform(this.offsetLeft, this.offsetTop));
			return result;
		}
	}
}
