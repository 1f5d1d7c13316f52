/*
 * Builds the visible timeline block: a border with a drop shadow, wrapping a grid with one 38 px
 * row and two columns. The first column is 40 px wide and holds a 30×30 image in a small rounded
 * border; the second column takes the rest and holds a wrapping caption. The chosen animation
 * value is stored in the image's Tag, while a separate image-name value picks the image source
 * through AnimationsHelper.GetImage. The control and its inner grid start one pixel narrower than
 * the requested width, and a SizeChanged handler keeps the grid's width tracking the control's.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Dorlalix.P5.Silverlight.ChartAnimationEditor.DragDrop
{
	public class TimeLineBlock : UserControl
	{
		public const double DEFAULT_WIDTH = 100;
		private const double DefaultHeight = 38;
		private const double ImageWidth = 40;

		private Image m_AnimationImage;
		private Controls.ChartEffectAnimation m_AnimationImageName;
		private TextBlock m_Caption;

		#region Properties
		
		public Controls.ChartEffectAnimation Animation
		{
			get { return (Controls.ChartEffectAnimation) m_AnimationImage.Tag; }
			set
			{
				// The null check comes first because casting a null Tag to the enum would throw;
				// after that, the value is written only when it differs.
				if (m_AnimationImage.Tag == null || (Controls.ChartEffectAnimation) m_AnimationImage.Tag != value)
				{
					m_AnimationImage.Tag = value;
				}
			}
		}

		public Controls.ChartEffectAnimation AnimationImageName
		{
			get { return m_AnimationImageName; }
			set
			{
				m_AnimationImageName = value;
				// Only this setter changes the picture, so setting Animation alone leaves the old
				// image shown.
				m_AnimationImage.Source = Animations.AnimationsHelper.GetImage(value);
			}
		}

		#endregion

		public TimeLineBlock(string caption)
			: this(caption, DEFAULT_WIDTH)
		{
		}

		public TimeLineBlock(string caption, double width)
		{
			// A width of 100 gives 99, and any width below 1 gives 0; the inner grid gets the same
			// value.
			this.Width = (width < 1) ? 0 : width - 1;
			var grid = new Grid
			{
				Width = (width < 1) ? 0 : width - 1
			};
			grid.RowDefinitions.Add(new RowDefinition
			{
				Height = new GridLength(DefaultHeight, GridUnitType.Pixel)
			});
			grid.ColumnDefinitions.Add(new ColumnDefinition
			{
				Width = new GridLength(ImageWidth, GridUnitType.Pixel)
			});
			grid.ColumnDefinitions.Add(new ColumnDefinition
			{
				Width = new GridLength(1, GridUnitType.Star)
			});

			m_Caption = new TextBlock
			{
				Text = caption,
				HorizontalAlignment = HorizontalAlignment.Stretch,
				VerticalAlignment = VerticalAlignment.Center,
				TextWrapping = TextWrapping.Wrap
			};
			grid.Children.Add(m_Caption);
			Grid.SetRow(m_Caption, 0);
			Grid.SetColumn(m_Caption, 1);

			var borderImage = new Border
			{
				Background = new SolidColorBrush(Colors.Transparent),
				BorderBrush = new SolidColorBrush(Colors.Black),
				BorderThickness = new Thickness(1),
				Margin = new Thickness(3, 3, 3, 3),
				CornerRadius = new CornerRadius(3)
			};
			m_AnimationImage = new Image
			{
				Width = 30,
				Height = 30
			};
			borderImage.Child = m_AnimationImage;
			grid.Children.Add(borderImage);
			Grid.SetRow(borderImage, 0);
			Grid.SetColumn(borderImage, 0);

			var border = new Border
			{
				Background = new SolidColorBrush(Colors.Transparent),
				BorderBrush = new SolidColorBrush(Colors.Black),
				BorderThickness = new Thickness(1),
				CornerRadius = new CornerRadius(3)				
			};
			border.Child = grid;
			Content = border;

			// The size change is added to the grid rather than copied, so when the control grows
			// from 99 to 149, the grid grows by 50.
			SizeChanged += (o, e) =>
				{
					if (grid.Width != e.NewSize.Width)
					{
						grid.Width += (e.NewSize.Width - e.PreviousSize.Width);
					}
				};

			Effect = new System.Windows.Media.Effects.DropShadowEffect();
		}
	}
}
