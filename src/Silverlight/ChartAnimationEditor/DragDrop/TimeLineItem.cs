/*
 * Builds one row of the animation timeline: a canvas holding a wide container, a caption grid with
 * a remove button drawn on top, and a lower grid holding a TimeLineBlock next to a 5 px resize
 * strip. Pressing on the block and moving moves the lower grid left or right in 10 px steps, never
 * below 0; pressing on the strip changes the block's width in 10 px steps, never below zero. The
 * IsDragging and IsResizing flags plus mouse capture link each button-down to the moves and
 * release that follow; button-up on the owning ListBox ends both and raises Changed. The caption
 * follows horizontal scrolling from ParentScrollManager, and GetXmlContent turns the block's left
 * position and width into a begin time and a duration.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using Dorlalix.P5.Silverlight.ChartAnimationEditor.Animations;
using Dorlalix.P5.Silverlight.Controls;
using Dorlalix.P5.Silverlight.ChartAnimationEditor.Xml;
using Dorlalix.P5.Silverlight.Controls.ChartAnimationEditor;
using Dorlalix.P5.Silverlight.Controls.ChartHolder;

namespace Dorlalix.P5.Silverlight.ChartAnimationEditor.DragDrop
{
	public class TimeLineItem : UserControl
	{
		#region Fields

		/// <summary>
		/// Row height; CanDrag divides list coordinates into rows of this height by item index.
		/// </summary>
		public const double TimeLineItemHeight = 40;
		private const double DragZoneWidth = 5;

		private TimeLineBlock m_Block;
		private TimeLineBlockResizer m_Resizer;
		private ScrollManager m_ScrollManager;
		private Grid m_GridBlock;
		private TextBlock m_TextBlock;
		/// <summary>
		/// The last horizontal scroll value seen by onHorizontalScroll, used to move the caption by
		/// scroll deltas.
		/// </summary>
		private double m_TextBlockOffset;

		private Point mouseHoldPoint;
		private Point mouseLastResizePoint;
		/// <summary>
		/// The MainPanel X where the last 10 px drag step was applied; the part of a move smaller
		/// than a step carries over to the next move.
		/// </summary>
		private Point mouseLastDragPoint;

		private ListBox m_ListBox;

		#endregion

		#region Events

		public event EventHandler Removed;
		/// <summary>
		/// Raised with null sender and args after an animation change, a button-up on the list, or
		/// StopDraggindOperation.
		/// </summary>
		public event EventHandler Changed;

		#endregion

		#region Properties

		public bool IsDragging { get; set; }
		public bool IsResizing { get; set; }
		public string XmlParent { get; private set; }
		public Canvas MainPanel { get; private set; }

		/// <summary>
		/// When this is null, Update does nothing.
		/// </summary>
		public GeneralTransform PointTransform { get; set; }

		public ListBoxItem Parent { get; set; }
		public ListBox List
		{
			get {
				return m_ListBox;
			}
			set {
				m_ListBox = value;
				// Button-up anywhere on the list ends a drag or resize begun here, even if the
				// pointer has left this item, and Changed fires whether or not either was active.
				m_ListBox.MouseLeftButtonUp += (o, e) => {
					if (IsDragging)
					{
						IsDragging = false;
						m_Block.ReleaseMouseCapture();
					}
					if (IsResizing)
					{
						IsResizing = false;
						m_Resizer.ReleaseMouseCapture();
					}

					if (Changed != null)
					{
						Changed(null, null);
					}
				};
			}
		}

		public Button RemoveButton { get; private set; }

		public ChartEffectAnimation Animation
		{
			get { return m_Block.Animation; }
			set
			{
				m_Block.Animation = value;
				if (Changed != null)
				{
					Changed(null, null);
				}
			}
		}

		public ChartEffectAnimation AnimationImageName
		{
			get { return m_Block.AnimationImageName; }
			set
			{
				m_Block.AnimationImageName = value;
			}
		}

		public DiagramElement Element { get; private set; }
		public ChartEffectSeriesAnimationApply? Apply { get; set; }

		/// <summary>
		/// The getter returns the stored scroll offset, not the value last passed to the setter.
		/// </summary>
		public double TextBlockOffset
		{
			get { return m_TextBlockOffset; }
			// Places the caption grid so its right edge, plus a 15 px gap, sits at value plus the
			// current scroll offset, as the scroll handler keeps it. With value 400, offset 0 and
			// a grid width of 300, the left edge is 85.
			set { Canvas.SetLeft(m_GridBlock, value + m_TextBlockOffset - (m_GridBlock.Width + 15)); }
		}

		public SerieElement Serie { get; set; }

		#endregion

		/// <summary>
		/// Builds the row around a plain caption string; blockWidth sizes the block, and width
		/// sizes the background container.
		/// </summary>
		public TimeLineItem(string text, double width, double blockWidth, DiagramElement element)
		{
			Element = element;

			#region Frame

			MainPanel = new Canvas()
			{
				Height = TimeLineItemHeight
			};

			// A width of 0 gives a 5000 px container; 600 gives 620.
			var container = new TimeLineItemContainer()
			{
				Width = width == 0 ? 5000 : width + 20,
				Height = TimeLineItemHeight
			};
			MainPanel.Children.Add(container);
			Canvas.SetLeft(container, 0);
			Canvas.SetLeft(container, 0);

			#endregion

			#region TextBlock

			m_GridBlock = new Grid
			{
				Width = 300
			};
			m_GridBlock.ColumnDefinitions.Add(new ColumnDefinition
			{
				Width = new GridLength(1, GridUnitType.Star)
			});
			m_GridBlock.ColumnDefinitions.Add(new ColumnDefinition
			{
				Width = new GridLength(20, GridUnitType.Pixel)
			});
			m_GridBlock.RowDefinitions.Add(new RowDefinition
			{
				Height = new GridLength(20, GridUnitType.Pixel)
			});

			m_TextBlock = new TextBlock
			{
				Text = text,
				HorizontalAlignment = HorizontalAlignment.Right,
				Margin = new Thickness(0, 0, 5, 0)
			};

			m_GridBlock.Children.Add(m_TextBlock);
			Grid.SetColumn(m_TextBlock, 0);
			Grid.SetRow(m_TextBlock, 0);

			var closePanel = new StackPanel
			{
				Background = new SolidColorBrush(Colors.Red), 
				HorizontalAlignment = HorizontalAlignment.Stretch, 
				VerticalAlignment = VerticalAlignment.Stretch, 
				Opacity = 0.36,
				Margin = new Thickness(-2)
			};
			closePanel.Children.Add(new Image
			{
				Source = AnimationsHelper.GetImage("Close"), 
				Stretch = Stretch.Fill, 
				Opacity = 1
			});


			RemoveButton = new Button
			{
				Content = closePanel
			};
			ToolTipService.SetToolTip(RemoveButton, new ContentControl
			{
				Content = Controls.ChartAnimationEditor.Resources.Manager.GetString("btnRemove")
			});
			RemoveButton.Click += (o, e) =>
			{
				RemoveItem();
			};

			m_GridBlock.Children.Add(RemoveButton);
			Grid.SetColumn(RemoveButton, 1);
			Grid.SetRow(RemoveButton, 0);

			MainPanel.Children.Add(m_GridBlock);
			// ZIndex 1 keeps the caption and remove button above the block grid, which sits at
			// ZIndex 0.
			Canvas.SetTop(m_GridBlock, 12);
			Canvas.SetZIndex(m_GridBlock, 1);

			#endregion
			#region Grid

			var grid = new Grid()
			{
				Height = TimeLineItemHeight,
				Margin = new Thickness(-3, 0, 0, 0)
			};

			grid.RowDefinitions.Add(new RowDefinition
			{
				Height = new GridLength(1, GridUnitType.Star)
			});
			grid.ColumnDefinitions.Add(new ColumnDefinition
			{
				Width = new GridLength(1, GridUnitType.Star)
			});
			grid.ColumnDefinitions.Add(new ColumnDefinition
			{
				Width = new GridLength(DragZoneWidth, GridUnitType.Pixel)
			});


			m_Block = new TimeLineBlock(String.Empty, blockWidth); ;
			// Both values are set so the Tag is filled and the "None" image is loaded before any
			// caller reads Animation.
			m_Block.Animation = ChartEffectAnimation.None;
			m_Block.AnimationImageName = ChartEffectAnimation.None;

			grid.Children.Add(m_Block);
			Grid.SetColumn(m_Block, 0);
			Grid.SetRow(m_Block, 0);

			// This must run after m_Block and MainPanel exist, because it subscribes to events on
			// both; AddResizeHandlers likewise needs m_Resizer.
			AddDragHandlers();

			m_Resizer = new TimeLineBlockResizer
			{
				Width = DragZoneWidth
			};

			grid.Children.Add(m_Resizer);
			Grid.SetColumn(m_Resizer, 1);
			Grid.SetRow(m_Resizer, 0);

			AddResizeHandlers();

			MainPanel.Children.Add(grid);

			// The Canvas.Left of this grid is the block's position on the timeline, which dragging
			// changes and GetXmlContent reads as the begin time.
			Canvas.SetLeft(grid, 0);
			Canvas.SetTop(grid, 0);
			Canvas.SetZIndex(grid, 0);
			#endregion

			Content = MainPanel;

			IsResizing = false;
			IsDragging = false;
		}

		public TimeLineItem(string text, double width, DiagramElement element)
			:
			this(text, width, 100, element)
		{
		}

		/// <summary>
		/// Uses the caller's ExtendedTextBlock directly and changes its margin and alignment; this
		/// version has a 30 px caption row, a top of 5, and a fixed 20×20 remove button.
		/// </summary>
		public TimeLineItem(ExtendedTextBlock text, double width, double blockWidth, DiagramElement element)
		{
			Element = element;

			#region Frame

			MainPanel = new Canvas()
			{
				Height = TimeLineItemHeight
			};

			var container = new TimeLineItemContainer()
			{
				Width = width == 0 ? 5000 : width + 20,
				Height = TimeLineItemHeight
			};
			MainPanel.Children.Add(container);
			Canvas.SetLeft(container, 0);

			#endregion

			#region TextBlock

			m_GridBlock = new Grid
			{
				Width = 300
			};
			m_GridBlock.ColumnDefinitions.Add(new ColumnDefinition
			{
				Width = new GridLength(1, GridUnitType.Star)
			});
			m_GridBlock.ColumnDefinitions.Add(new ColumnDefinition
			{
				Width = new GridLength(20, GridUnitType.Pixel)
			});
			m_GridBlock.RowDefinitions.Add(new RowDefinition
			{
				Height = new GridLength(30, GridUnitType.Pixel)
			});

			text.Margin = new Thickness(0, 0, 5, 0);
			text.HorizontalAlignment = HorizontalAlignment.Right;

			m_GridBlock.Children.Add(text);
			Grid.SetColumn(text, 0);
			Grid.SetRow(text, 0);

			var closePanel = new StackPanel
			{
				Background = new SolidColorBrush(Colors.Red),
				HorizontalAlignment = HorizontalAlignment.Stretch,
				VerticalAlignment = VerticalAlignment.Stretch,
				Opacity = 0.36,
				Margin = new Thickness(-2)
			};
			closePanel.Children.Add(new Image
			{
				Source = AnimationsHelper.GetImage("Close"),
				Stretch = Stretch.Fill,
				Opacity = 1
			});


			RemoveButton = new Button
			{
				Content = closePanel,
				Width = 20,
				Height = 20,
				VerticalAlignment = VerticalAlignment.Center,
				HorizontalAlignment = HorizontalAlignment.Center
			};
			ToolTipService.SetToolTip(RemoveButton, new ContentControl
			{
				Content = Controls.ChartAnimationEditor.Resources.Manager.GetString("btnRemove")
			});
			// Does the same steps as RemoveItem.
			RemoveButton.Click += (o, e) =>
			{
				var parent = Parent;
				List.Items.Remove(parent);
				List.UpdateLayout();

				if (Removed != null)
				{
					Removed(parent, null);
				}
			};

			m_GridBlock.Children.Add(RemoveButton);
			Grid.SetColumn(RemoveButton, 1);
			Grid.SetRow(RemoveButton, 0);

			MainPanel.Children.Add(m_GridBlock);
			Canvas.SetTop(m_GridBlock, 5);
			Canvas.SetZIndex(m_GridBlock, 1);

			#endregion
			#region Grid

			var grid = new Grid()
			{
				Height = TimeLineItemHeight,
				Margin = new Thickness(-3, 0, 0, 0)
			};

			grid.RowDefinitions.Add(new RowDefinition
			{
				Height = new GridLength(1, GridUnitType.Star)
			});
			grid.ColumnDefinitions.Add(new ColumnDefinition
			{
				Width = new GridLength(1, GridUnitType.Star)
			});
			grid.ColumnDefinitions.Add(new ColumnDefinition
			{
				Width = new GridLength(DragZoneWidth, GridUnitType.Pixel)
			});


			m_Block = new TimeLineBlock(String.Empty, blockWidth); ;
			m_Block.Animation = ChartEffectAnimation.None;
			m_Block.AnimationImageName = ChartEffectAnimation.None;

			grid.Children.Add(m_Block);
			Grid.SetColumn(m_Block, 0);
			Grid.SetRow(m_Block, 0);

			AddDragHandlers();

			m_Resizer = new TimeLineBlockResizer
			{
				Width = DragZoneWidth
			};

			grid.Children.Add(m_Resizer);
			Grid.SetColumn(m_Resizer, 1);
			Grid.SetRow(m_Resizer, 0);

			AddResizeHandlers();

			MainPanel.Children.Add(grid);

			Canvas.SetLeft(grid, 0);
			Canvas.SetTop(grid, 0);
			Canvas.SetZIndex(grid, 0);
			#endregion

			Content = MainPanel;

			IsResizing = false;
			IsDragging = false;
		}

		public ScrollManager ParentScrollManager {
			get { return m_ScrollManager; }
			// Unsubscribes from the previous manager before subscribing to the new one, so a
			// reassigned item no longer reacts to the old scrolls; null just detaches.
			set
			{
				if (m_ScrollManager != null)
				{
					m_ScrollManager.HorizontalScroll -= onHorizontalScroll;
				}

				m_ScrollManager = value;

				if (m_ScrollManager != null) {
					m_ScrollManager.HorizontalScroll += onHorizontalScroll;
				}
			}
		}

		public void AddDragHandlers()
		{
			m_Block.MouseEnter += (o, e) =>
				{
					this.Cursor = Cursors.Hand;
				};

			m_Block.MouseLeave += (o, e) =>
				{
					this.Cursor = Cursors.Arrow;
				};

			// Records the press points and captures the mouse on the block, so moves keep arriving
			// while the button is held.
			m_Block.MouseLeftButtonDown += (o, e) =>
				{
					IsDragging = true;

					mouseHoldPoint = e.GetPosition((IInputElement)m_Block.Parent);
					mouseLastDragPoint = e.GetPosition(MainPanel);

					m_Block.CaptureMouse();
				};

			m_Block.MouseLeftButtonUp += (o, e) =>
				{
					m_Block.ReleaseMouseCapture();
					IsDragging = false;
				};

			// With last X 100 and current X 127, the change is 27, which truncates to 20: the grid
			// moves right 20 and last X becomes 120, so the remaining 7 carries over. A change of
			// -15 gives -10. The left edge is clamped at 0, but last X still advances.
			MainPanel.MouseMove += (o, e) =>
				{
					if (IsDragging)
					{
						var currentMousePoint = e.GetPosition(MainPanel);
						if (Math.Abs(currentMousePoint.X - mouseLastDragPoint.X) >= 10)
						{
							var current = Canvas.GetLeft((UIElement)m_Block.Parent);
							current += (int)(currentMousePoint.X - mouseLastDragPoint.X) / 10 * 10;
							Canvas.SetLeft((UIElement)m_Block.Parent, (current < 0) ? 0 : current);

							mouseLastDragPoint.X += (int)(currentMousePoint.X - mouseLastDragPoint.X) / 10 * 10;
						}
					}
				};  
		}

		private void AddResizeHandlers()
		{
			m_Resizer.MouseEnter += (o, e) =>
				{
					this.Cursor = Cursors.SizeWE;
				};

			m_Resizer.MouseLeave += (o, e) =>
				{
					this.Cursor = Cursors.Arrow;
				};

			// Capture goes to MainPanel rather than the strip, so moves anywhere reach the
			// MainPanel handler below.
			m_Resizer.MouseLeftButtonDown += (o, e) =>
			{
				IsResizing = true;
				mouseLastResizePoint = e.GetPosition(MainPanel);

				MainPanel.CaptureMouse();
			};

			MainPanel.MouseLeftButtonUp += (o, e) =>
				{
					IsResizing = false;
					MainPanel.ReleaseMouseCapture();
				};

			// A change of 34 adds 30 to the width, for example 100 to 130. A step that would make
			// the width negative is skipped without advancing the last X, so the pointer must move
			// back before shrinking resumes.
			MainPanel.MouseMove += (o, e) =>
				{
					if (IsResizing)
					{
						var currentMousePoint = e.GetPosition(MainPanel);
						if (Math.Abs(currentMousePoint.X - mouseLastResizePoint.X) >= 10)
						{
							var value = (int)(currentMousePoint.X - mouseLastResizePoint.X) / 10 * 10;
							if ((m_Block.Width + value) >= 0)
							{
								m_Block.Width += value;
								mouseLastResizePoint.X += value;
							}
						}
					}
				}; 
		}

		public bool CanDrag(Point mousePosition)
		{
			// Moves Y into this row's coordinates by subtracting the item's index times 40; for
			// index 2, a Y of 95 becomes 15.
			var point = new Point(mousePosition.X, mousePosition.Y - List.Items.IndexOf(Parent) * TimeLineItemHeight);
			bool result = false;
			result = ((point.Y > Canvas.GetTop((UIElement)m_Block.Parent)) &&
					(point.Y < (Canvas.GetTop((UIElement)m_Block.Parent) + TimeLineItemHeight)) ? true : false);
			result &= ((point.X > Canvas.GetLeft((UIElement)m_Block.Parent)) &&
				(point.X < (Canvas.GetLeft((UIElement)m_Block.Parent) + m_Block.Width)) ? true : false);

			// Returns true when the point lies outside the block grid's rectangle, whose height is
			// one row and whose width is the block width.
			return !result;
		}

		/// <summary>
		/// The begin time comes from the block grid's left position and the duration from the block
		/// itself, both converted by TimeConverter.
		/// </summary>
		public XmlContent GetXmlContent()
		{
			return new XmlContent(Animation, Element, TimeConverter.GetMilliSeconds((FrameworkElement)m_Block.Parent, TimeConverter.TimeValue.BeginTime),
				TimeConverter.GetMilliSeconds(m_Block, TimeConverter.TimeValue.DurationTime), Apply, Serie);
		}

		/// <summary>
		/// Sets the block grid's position directly, without the 0 clamp or 10 px steps used by
		/// dragging.
		/// </summary>
		public void SetLeft(double left)
		{
			Canvas.SetLeft((FrameworkElement)m_Block.Parent, left);
		}

		public void Update(double borderActualWidth)
		{
			if (PointTransform != null)
			{
				// Maps borderActualWidth through PointTransform and passes the mapped X to the
				// TextBlockOffset setter, which places the caption.
				TextBlockOffset = PointTransform.Transform(new Point(borderActualWidth, 0)).X;
			}
		}

		private void onHorizontalScroll(object sender, ScrollEventArgs args)
		{
			// Moves the caption by the scroll change: from 0 to 50 shifts it 50 right, and 50 is
			// then stored for the next event.
			Canvas.SetLeft(m_GridBlock, Canvas.GetLeft(m_GridBlock) + (args.NewValue - m_TextBlockOffset));
			m_TextBlockOffset = args.NewValue;
		}

		public void RemoveItem()
		{
			// Parent is read before removal so the removed ListBoxItem can be sent as the sender
			// of Removed; List and Parent must already be set.
			var parent = Parent;
			List.Items.Remove(parent);
			List.UpdateLayout();

			if (Removed != null)
			{
				Removed(parent, null);
			}
		}

		public FrameworkElement Resizer
		{
			get { return m_Resizer; }
		}

		/// <summary>
		/// Applies the same 10 px stepping as the MainPanel move handler to a point the caller
		/// supplies; the point must be in MainPanel coordinates to match mouseLastDragPoint.
		/// </summary>
		public void UpdateBlockLocation(Point current)
		{
			if (IsDragging)
			{
				if (Math.Abs(current.X - mouseLastDragPoint.X) >= 10)
				{
					var currentLeft = Canvas.GetLeft((UIElement)m_Block.Parent);
					currentLeft += (int)(current.X - mouseLastDragPoint.X) / 10 * 10;
					Canvas.SetLeft((UIElement)m_Block.Parent, (currentLeft < 0) ? 0 : currentLeft);

					mouseLastDragPoint.X += (int)(current.X - mouseLastDragPoint.X) / 10 * 10;
				}
			}
		}

		public void StopDraggindOperation()
		{
			// Ends only dragging; a resize in progress is not affected.
			IsDragging = false;
			m_Block.ReleaseMouseCapture();
			if (Changed != null)
			{
				Changed(null, null);
			}
		}
	}
}
