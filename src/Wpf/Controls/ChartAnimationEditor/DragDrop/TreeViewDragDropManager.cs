using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using Dorlalix.P5.Silverlight.Controls.ChartAnimationEditor.Resources;
using Dorlalix.P5.Silverlight.ChartAnimationEditor.Animations;
using Dorlalix.P5.Silverlight.ChartAnimationEditor.DragDrop;
using Dorlalix.P5.Silverlight.Controls.ChartAnimationEditor;
using Dorlalix.P5.Silverlight.Controls.ChartHolder;
using Dorlalix.P5.Wpf.ChartAnimationEditor.Utilities;
using System.Linq;

namespace Dorlalix.P5.Wpf.Controls.ChartAnimationEditor.DragDrop
{
	/// <summary>
	/// Enables dragging chart elements from a TreeView onto the animation timeline.
	/// </summary>
	public class TreeViewDragDropManager<ItemType> where ItemType : class
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of TreeViewDragManager.
		/// </summary>
		public TreeViewDragDropManager()
		{
			canInitiateDrag = false;
			indexToSelect = -1;
			m_VisualBrushes = new Dictionary<string, VisualBrush>();
		}

		#endregion  // Constructors

		/// <summary>
		/// Initializes a new instance of TreeViewDragManager.
		/// </summary>
		public TreeViewDragDropManager(TreeView treeView)
			: this()
		{
			this.TreeView = treeView;
		}

		/// <summary>
		/// Gets/sets the AdornerDecorator that encapsulates the TreeView.
		/// You will need to set this for the drag adorner (the image that moves with
		/// the mouse cursor during a drag operation) to be able to appear outside of the
		/// TreeView's bounds.
		/// </summary>
		public AdornerDecorator AdornerDecorator { get; set; }

		/// <summary>
		/// Gets the value of the Opacity property for the drag adorner.
		/// The value is 0.7.
		/// </summary>
		public double DragAdornerOpacity
		{
			get { return TreeViewDragDropManager<ItemType>.DRAG_ADORNER_OPACITY; }
		}

		/// <summary>
		/// Returns true if a drag-and-drop operation is in progress.
		/// </summary>
		public bool IsDragInProgress
		{
			get { return this.isDragInProgress; }
			private set { this.isDragInProgress = value; }
		}

		/// <summary>
		/// Gets/sets the TreeView to enable drag-and-drop for.
		/// This property can be set to null to turn off drag-and-drop support.
		/// </summary>
		public TreeView TreeView
		{
			get { return this.treeView; }
			set
			{
				// The drag cycle reads this.treeView from mouse-down until FinishDragOperation, so
				// the tree must not change while a drag is running.
				if (this.IsDragInProgress)
					throw new InvalidOperationException(
						"Cannot set the TreeView property during a drag operation.");

				// Detach from the previous tree first, so its events no longer reach this manager.
				if (this.treeView != null)
				{
					treeView.PreviewMouseLeftButtonDown -= treeView_PreviewMouseLeftButtonDown;
					treeView.PreviewMouseMove -= treeView_PreviewMouseMove;
					treeView.DragOver -= treeView_DragOver;
					treeView.DragLeave -= treeView_DragLeave;
					treeView.DragEnter -= treeView_DragEnter;
					treeView.Drop -= treeView_Drop;
				}

				this.treeView = value;

				if (this.treeView != null)
				{
					// DragEnter, DragOver, DragLeave and Drop are raised only when AllowDrop is
					// true.
					if (!treeView.AllowDrop)
						treeView.AllowDrop = true;

					// Preview events tunnel, so the press and the move are seen before the
					// TreeViewItem handles them.
					treeView.PreviewMouseLeftButtonDown += treeView_PreviewMouseLeftButtonDown;
					treeView.PreviewMouseMove += treeView_PreviewMouseMove;
					treeView.DragOver += treeView_DragOver;
					treeView.DragLeave += treeView_DragLeave;
					treeView.DragEnter += treeView_DragEnter;
					treeView.Drop += treeView_Drop;
				}
			}
		}

		/// <summary>
		/// Raised when an item is dropped onto the TreeView.
		/// </summary>
		public event EventHandler<ProcessDropEventArgs<ItemType>> ProcessDrop;

		/// <summary>
		/// Gets the value indicating whether an AUI ghost adorner should be shown
		/// for the dragged item.
		/// </summary>
		public bool ShowDragAdorner { get { return true; } }

		/// <summary>
		/// True if we have received mouse-down based on which we may initiate drag.
		/// </summary>
		private bool canInitiateDrag;

		/// <summary>
		/// Adorner that is shown under the cursor during drag
		/// </summary>
		private DragAdorner dragAdorner;

		/// <summary>
		/// Index of item that will be selected after right click mouse-down
		/// </summary>
		private int indexToSelect;

		/// <summary>
		/// True if a drag operation is currently underway.
		/// </summary>
		private bool isDragInProgress;

		/// <summary>
		/// Last item over which drag cursor passed during drag operation
		/// </summary>
		private ItemType itemUnderDragCursor;

		/// <summary>
		/// Treeview on which we enabled drag drop.
		/// </summary>
		private TreeView treeView;

		/// <summary>
		/// Position of the mouse cursor on left button down.
		/// </summary>
		private Point ptMouseDown;

		/// <summary>
		/// Constante by Default Drag Adorner Opacity
		/// </summary>
		private const double DRAG_ADORNER_OPACITY = 0.7;
		/// <summary>
		/// Constante by Default Show Drag Adorner
		/// </summary>
		private const bool DRAG_ADORNER_SHOW = true;

		private Dictionary<String, VisualBrush> m_VisualBrushes;

		public ListBox TimeLineContainer { get; set; }

		private TreeViewItem tvDraggedItem;

		#region Private Helpers

		/// <summary>
		/// Returns true if the conditions to start a drag operation are met.
		/// </summary>
		private bool CanStartDragOperation
		{
			get
			{
				// Cheap checks run first; HasCursorLeftDragThreshold comes last because it casts
				// SelectedItem and measures visuals.
				if (Mouse.LeftButton != MouseButtonState.Pressed)
					return false;

				if (!this.canInitiateDrag)
					return false;

				// -1 means the last press was not on an item, or no item was selected when it
				// happened.
				if (this.indexToSelect == -1)
					return false;

				if (!this.HasCursorLeftDragThreshold)
					return false;

				return true;
			}
		}

		/// <summary>
		/// Removes the drag adorner from the adorner layer and performs
		/// related cleanup operations.
		/// </summary>
		private void FinishDragOperation(TreeViewItem draggedItem, AdornerLayer adornerLayer)
		{
			// Let the dragged item know.
			TreeViewItemDragState.SetIsBeingDragged(draggedItem, false);

			// Clearing this lets the TreeView setter work again.
			this.IsDragInProgress = false;

			// Setting null also clears IsUnderDragCursor on the highlighted container.
			if (this.ItemUnderDragCursor != null)
				this.ItemUnderDragCursor = null;

			// The layer is null when no adorner was shown, and then there is nothing to remove.
			if (adornerLayer != null)
			{
				adornerLayer.Remove(this.dragAdorner);
				this.dragAdorner = null;
			}
		}

		/// <summary>
		/// Returns the TreeViewItem for the item at the specified index in the TreeView.
		/// Returns null item at the given index is not created (e.g. virtualized).
		/// </summary>
		private TreeViewItem GetTreeViewItem(int index)
		{
			// This finds only top-level items. It returns null until the containers exist, so
			// callers must cope with null.
			if (this.treeView.ItemContainerGenerator.Status !=
				  System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
				return null;

			return this.treeView.ItemContainerGenerator.ContainerFromIndex(index) as TreeViewItem;
		}

		/// <summary>
		/// Returns the TreeViewItem for the specified data item.
		/// Returns null if the tree view item is not created (e.g. virtualized).
		/// </summary>
		private TreeViewItem GetTreeViewItem(ItemType dataItem)
		{
			if (this.treeView.ItemContainerGenerator.Status !=
				  System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
				return null;

			return this.treeView.ItemContainerGenerator.ContainerFromItem(dataItem)
				  as TreeViewItem;
		}

		/// <summary>
		/// Returns true if the cursor has moved beyond the drag threshold.
		/// </summary>
		private bool HasCursorLeftDragThreshold
		{
			get
			{
				if (this.indexToSelect < 0)
					return false;

				// This assumes the tree holds TreeViewItem objects directly. A bound data item
				// here throws InvalidCastException.
				TreeViewItem item =
					(TreeViewItem)this.treeView.SelectedItem;

				Rect bounds = VisualTreeHelper.GetDescendantBounds(item.Header as Visual);

				Point ptInItem = this.treeView.TranslatePoint(this.ptMouseDown,
					  item.Header as UIElement);

				// In case the cursor is at the very top or bottom of the TreeViewItem
				// then use where the cursor was one pixel up or down.  This helps to verify
				// if the mouse moved a distance away from a starting point, when the user is
				// clicking on the edge of a TreeViewItem.
				double offsetY = Math.Abs(ptInItem.Y);
				double height = Math.Abs(bounds.Height - ptInItem.Y);
				// Example with drag distances of 4, pressing 1 pixel below the header's top:
				// offset = 1, minOffsetY = min(4, 1) * 2 = 2, minOffsetX = 8. The box then spans 4
				// pixels left and right and 1 pixel up and down around the press point.
				double offset = Math.Min(offsetY, height);

				double minOffsetX = SystemParameters.MinimumHorizontalDragDistance * 2;
				double minOffsetY = Math.Min(
					SystemParameters.MinimumVerticalDragDistance,
					offset) * 2;

				Size minDragSize = new Size(minOffsetX, minOffsetY);

				Rect dragBounds = new Rect(this.ptMouseDown, minDragSize);
				dragBounds.Offset(minDragSize.Width / -2, minDragSize.Height / -2);

				// Rect.Contains includes the edges, so the cursor must move strictly past the box
				// before a drag starts.
				return !dragBounds.Contains(
					 MouseUtilities.GetMousePosition(this.treeView));
			}
		}

		/// <summary>
		/// Returns the index of the TreeViewItem underneath the
		/// drag cursor, or -1 if the cursor is not over an item.
		/// </summary>
		private int IndexUnderDragCursor
		{
			get
			{
				int index = -1;
				// The first top-level item whose bounds contain the cursor wins. The result is -1
				// if none does.
				for (int i = 0; i < this.treeView.Items.Count; ++i)
				{
					TreeViewItem item = this.GetTreeViewItem(i);
					if (this.IsMouseOver(item))
					{
						index = i;
						break;
					}
				}
				return index;
			}
		}

		/// <summary>
		/// Initializes the adorner layer that will be drawn over active
		/// drag and drop element.
		/// </summary>
		private AdornerLayer InitializeAdornerLayer(TreeViewItem itemToDrag)
		{
			// The rest of the drag cycle reuses this item for positioning the ghost.
			this.tvDraggedItem = itemToDrag;

			// Map the top-left corner of the item being dragged to the coordinate
			// system used by the scroll viewer.
			GeneralTransform itemTransform = (itemToDrag.Header as Visual).TransformToVisual(this.treeView);
			// ptMouseDown is overwritten with the grab point inside the header.
			// UpdateDragAdornerLocation subtracts it so the ghost keeps the same spot under the
			// cursor.
			this.ptMouseDown = MouseUtilities.GetMousePosition(itemToDrag.Header as Visual);
			Point itemLocation = itemTransform.Transform(new Point(0, 0));

			VisualBrush brush;
			brush = new VisualBrush(this.tvDraggedItem.Header as Visual);

			// Create the adorner that will be shown as a 'drag image'.
			this.dragAdorner = new DragAdorner(
				this.treeView,
				(this.tvDraggedItem.Header as FrameworkElement).DesiredSize,
				brush);

			this.dragAdorner.Opacity = this.DragAdornerOpacity;

			// Add the adorner that shows a representationof the dragged item to the adorner layer.
			AdornerLayer layer = this.AdornerDecorator.AdornerLayer;
			layer.Add(this.dragAdorner);
			// This places the ghost exactly over the header until the first DragOver moves it.
			this.dragAdorner.SetOffsets(itemLocation.X, itemLocation.Y);

			return layer;
		}

		/// <summary>
		/// Initializes various important variables used throughout the drag cycle.
		/// </summary>
		private void InitializeDragOperation(TreeViewItem itemToDrag)
		{
			this.IsDragInProgress = true;
			// Clearing this stops further moves from starting a second drag until the next button
			// press.
			this.canInitiateDrag = false;

			TreeViewItemDragState.SetIsBeingDragged(itemToDrag, true);
		}

		/// <summary>
		/// Returns true if the mouse is over the specified element.
		/// </summary>
		private bool IsMouseOver(FrameworkElement target)
		{
			Rect bounds = VisualTreeHelper.GetDescendantBounds(target);
			Point mousePos = MouseUtilities.GetMousePosition(target);
			return bounds.Contains(mousePos);
		}

		/// <summary>
		/// Returns true if the mouse cursor is over a scrollbar of the TreeView.
		/// </summary>
		private bool IsMouseOverScrollbar
		{
			get
			{
				Point ptMouse = MouseUtilities.GetMousePosition(this.treeView);
				HitTestResult res = VisualTreeHelper.HitTest(this.treeView, ptMouse);
				if (res == null)
					return false;

				DependencyObject depObj = res.VisualHit;
				while (depObj != null)
				{
					if (depObj is System.Windows.Controls.Primitives.ScrollBar)
						return true;

					// VisualTreeHelper works with objects of type Visual or Visual3D.
					// If the current object is not derived from Visual or Visual3D,
					// then use the LogicalTreeHelper to find the parent element.
					if (depObj is Visual || depObj is System.Windows.Media.Media3D.Visual3D)
						depObj = VisualTreeHelper.GetParent(depObj);
					else
						depObj = LogicalTreeHelper.GetParent(depObj);
				}

				return false;
			}
		}

		/// <summary>
		/// Gets/sets the item that is currently being dragged over.
		/// </summary>
		private ItemType ItemUnderDragCursor
		{
			get { return this.itemUnderDragCursor; }
			set
			{
				// Skipping an unchanged value avoids clearing and resetting the same container's
				// flag.
				if (this.itemUnderDragCursor == value)
					return;

				// The first pass handles the previous item under the cursor.
				// The second pass handles the new one.
				for (int i = 0; i < 2; ++i)
				{
					if (i == 1)
						this.itemUnderDragCursor = value;

					if (this.itemUnderDragCursor != null)
					{
						// If the container is not generated, its flag is left untouched.
						TreeViewItem tvItem = GetTreeViewItem(this.itemUnderDragCursor);
						if (tvItem != null)
							TreeViewItemDragState.SetIsUnderDragCursor(tvItem, i == 1);
					}
				}
			}
		}

		/// <summary>
		/// Initiates a drag-and-drop operation.
		/// </summary>
		private void PerformDragOperation()
		{
			// The payload is the selection cast to ItemType. Drop looks it up again by
			// typeof(ItemType).
			ItemType selectedItem = this.treeView.SelectedItem as ItemType;

			DragDropEffects allowedEffects = DragDropEffects.Move | DragDropEffects.Link;
			System.Windows.DragDrop.DoDragDrop(this.treeView, selectedItem, allowedEffects);
		}

		/// <summary>
		/// Returns the value indicating whether ShowDragAdorner is true and
		/// DragAdornerOpacity is greater than zero.
		/// </summary>
		private bool ShowDragAdornerResolved
		{
			get
			{
				// Both values are constants (true, 0.7), so this is currently always true.
				return ((ShowDragAdorner == true) &&
					  (DragAdornerOpacity > 0.0));
			}
		}

		/// <summary>
		/// Updates the location of the adorner that is being dragged.
		/// </summary>
		private void UpdateDragAdornerLocation(Point mousePosition)
		{
			if (this.dragAdorner != null)
			{
				// Example: grabbed at (12, 5) inside the header with the cursor at (100, 40) in
				// the tree, the ghost's top-left is (88, 35).
				double dragAdornerLeft = mousePosition.X - this.ptMouseDown.X;

				(this.tvDraggedItem.Header as FrameworkElement).TranslatePoint(new Point(0, 0), treeView);

				double dragAdornerTop = mousePosition.Y - this.ptMouseDown.Y;
				this.dragAdorner.SetOffsets(dragAdornerLeft, dragAdornerTop);
			}
		}

		#endregion // Private Helpers

		#region Event Handling Methods

		/// <summary>
		/// Handles the PreviewMouseLeftButtonDown event on the TreeView.
		/// </summary>
		/// <remarks>
		/// The mouse position is recorded when the left mouse button is pressed.  If the mouse moves a certain distance
		/// while the button is held down then a drag-drop operation is started.
		/// </remarks>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void treeView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// For the monent we do not support the drag and drop of items from scrollbars in tree
			if (this.IsMouseOverScrollbar)
			{
				// Pressing a scroll bar clears any pending drag, so dragging the thumb never drags
				// an item.
				this.canInitiateDrag = false;
				return;
			}

			int index = IndexUnderDragCursor;
			// A drag can follow only a press on a top-level item container.
			this.canInitiateDrag = (index > -1);

			if (this.canInitiateDrag)
			{
				// Remember the location and index of the TreeViewItem the user clicked on for later.
				if (this.treeView.SelectedItem != null)
				{
					// This runs before the click changes the selection, so SelectedItem is
					// whatever was selected before this press. The point is kept in tree
					// coordinates, as HasCursorLeftDragThreshold reads it.
					this.ptMouseDown = e.GetPosition(this.treeView);
					this.indexToSelect = index;
				}
			}
			else
			{
				// The far-off point and the -1 index make sure a stale press can never satisfy
				// CanStartDragOperation.
				this.ptMouseDown = new Point(-10000, -10000);
				this.indexToSelect = -1;
			}
		}

		private void treeView_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			if (!this.CanStartDragOperation)
				return;

			if (this.treeView.SelectedItem == null)
				return;

			TreeViewItem item = (TreeViewItem)this.treeView.SelectedItem;

			if (item != null)
			{
				// An item goes on only if it has a Name, or its Header is a text block. Its Name
				// is parsed as a DiagramElement below.
				if (item == null || (String.IsNullOrEmpty(item.Name) && !(item.Header is ExtendedTextBlock) && !(item.Header is TextBlock)))
					return;

				DiagramElement diagramElement = DiagramElement.Unknown;

				// Series are recognized by their Tag, and their Name is never parsed.
				if (item.Tag != null && item.Tag is SerieElement)
				{
					diagramElement = DiagramElement.Serie;
				}
				else
				{
					// Matching is case-insensitive. A Name that is no DiagramElement member,
					// including an empty one, throws ArgumentException.
					diagramElement = (DiagramElement)Enum.Parse(typeof(DiagramElement), item.Name, true);

					// The Axes and Diagram group nodes cannot be dragged.
					if (
						diagramElement == DiagramElement.Axes ||
						diagramElement == DiagramElement.Diagram
						)
						return;
				}

				if (diagramElement == DiagramElement.Unknown)
					return;

				if (diagramElement != DiagramElement.Serie)
				{
					// Each non-series element may appear on the timeline only once. Every timeline
					// entry must be a ListBoxItem whose Content is a TimeLineItem, or the casts
					// throw.
					if (TimeLineContainer.Items.Cast<ListBoxItem>().Any(x => ((TimeLineItem)x.Content).Element == diagramElement))
						return;
				}
				else
				{
					SerieElement serie = (SerieElement)item.Tag;

					// Series are told apart by Index, so each series can be added once while
					// different series coexist.
					if (TimeLineContainer.Items.Cast<ListBoxItem>().Where(x => ((TimeLineItem)x.Content).Element == DiagramElement.Serie).Any(x => ((TimeLineItem)x.Content).Serie.Index == serie.Index))
						return;
				}
			}

			// The ghost is created before IsBeingDragged is set. layer stays null when no ghost is
			// shown, and FinishDragOperation accepts that.
			AdornerLayer layer = ShowDragAdornerResolved ? this.InitializeAdornerLayer(item) : null;
			this.InitializeDragOperation(item);

			// DoDragDrop blocks until the drop or cancel, so the cleanup below runs only after the
			// drag has ended.
			this.PerformDragOperation();

			this.FinishDragOperation(item, layer);
		}

		/// <summary>
		/// Handles the DragOver event on the TreeView control.
		/// </summary>
		private void treeView_DragOver(object sender, DragEventArgs e)
		{
			// Set the dra-drop effects to move.
			e.Effects = DragDropEffects.Move;

			// Update the drag-drop adorner's location to reflect the current
			// location of the mouse cursor.
			if (this.ShowDragAdornerResolved)
				this.UpdateDragAdornerLocation(e.GetPosition(this.treeView));

			// Find the item in the TreeView that is currently under the mouse
			// cursor, in case the drag was initiated by another control.
			int index = this.IndexUnderDragCursor;
			// This gives null when the item under the cursor is not an ItemType.
			this.ItemUnderDragCursor = index < 0 ? null : this.treeView.Items[index] as ItemType;
		}

		/// <summary>
		/// Handles the DragLeave event on the TreeView control.
		/// </summary>
		private void treeView_DragLeave(object sender, DragEventArgs e)
		{
			// DragLeave also fires when crossing child elements. The ghost is hidden only once the
			// cursor is really outside the tree.
			if (!this.IsMouseOver(this.treeView))
			{
				if (this.ItemUnderDragCursor != null)
					this.ItemUnderDragCursor = null;

				if (this.dragAdorner != null)
					this.dragAdorner.Visibility = Visibility.Hidden;
			}
		}

		/// <summary>
		/// Handles the DragEnter event on the TreeView control.
		/// </summary>
		private void treeView_DragEnter(object sender, DragEventArgs e)
		{
			//  Make the item being dragged visible in its new location because
			// it was hidden when it left the TreeView control.
			if (this.dragAdorner != null && this.dragAdorner.Visibility != Visibility.Visible)
			{
				// Move the ghost before showing it so it does not flash at its old place.
				this.UpdateDragAdornerLocation(e.GetPosition(this.treeView));
				this.dragAdorner.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// Handles the Drop event on the TreeView control.
		/// </summary>
		private void treeView_Drop(object sender, DragEventArgs e)
		{
			if (!(sender is TreeView))
				return;

			if (this.ItemUnderDragCursor != null)
				this.ItemUnderDragCursor = null;

			e.Effects = DragDropEffects.None;

			// Check if the Data stored in the drag-drop event is the correct type.
			// If it isn't, do nothing.
			if (!e.Data.GetDataPresent(typeof(ItemType)))
				return;

			// Get the data object that was stored in the drag-drop event.
			// If the item is null, do nothing.
			ItemType selectedObject = e.Data.GetData(typeof(ItemType)) as ItemType;

			if (selectedObject == null)
				return;

			// Get the collection of items shown by the TreeView.
			ItemCollection tvSource = this.treeView.Items;

			int oldIndex = tvSource.IndexOf(selectedObject);
			int newIndex = this.IndexUnderDragCursor;

			// If the drop occurred on an empty area of the TreeView, 
			// add the item at the end of the first, no items case.
			if (newIndex < 0)
			{
				// An empty tree takes the item at 0, and an item from elsewhere is appended. An
				// item from this tree dropped on empty space is ignored.
				if (tvSource.Count == 0)
					newIndex = 0;
				else if (oldIndex < 0)
					newIndex = tvSource.Count;
				else
					return;
			}

			// We dropped on ourselves, we're done.
			if (oldIndex == newIndex) 
				return;

			// With no handler, Effects stays None. A handler decides the final effect through the
			// args.
			if (ProcessDrop != null)
			{
				ProcessDropEventArgs<ItemType> manipulationEventArgs =
					  new ProcessDropEventArgs<ItemType>(selectedObject, e.AllowedEffects);

				ProcessDrop(this, manipulationEventArgs);

				e.Effects = manipulationEventArgs.Effects;
			}
		}

		#endregion // Event Handling Methods
	}

	/// <summary>
	/// These are attached flags that styles can trigger on. Their setters are internal, so only
	/// this assembly changes them.
	/// </summary>
	public static class TreeViewItemDragState
	{
		/// <summary>
		///  A read-only attached property that indicates if the data item associated with
		///  this TreeViewItem is currently being dragged.
		/// </summary>
		public static readonly DependencyProperty IsBeingDraggedProperty =
			DependencyProperty.RegisterAttached(
				"IsBeingDragged",
				typeof(bool),
				typeof(TreeViewItemDragState),
				new UIPropertyMetadata(false));

		/// <summary>
		///  A read-only attached property that indicates if the data item associated with
		///  this TreeViewItem is being dragged over.
		/// </summary>
		public static readonly DependencyProperty IsUnderDragCursorProperty =
			DependencyProperty.RegisterAttached(
				"IsUnderDragCursor",
				typeof(bool),
				typeof(TreeViewItemDragState),
				new UIPropertyMetadata(false));

		/// <summary>
		/// Retrieves if data is being dragged
		/// </summary>
		public static bool GetIsBeingDragged(TreeViewItem item)
		{
			return (bool)item.GetValue(IsBeingDraggedProperty);
		}

		/// <summary>
		/// Sets if data is being dragged
		/// </summary>
		internal static void SetIsBeingDragged(TreeViewItem item, bool value)
		{
			item.SetValue(IsBeingDraggedProperty, value);
		}

		/// <summary>
		/// Retrieves if data is being dragged over
		/// </summary>
		public static bool GetIsUnderDragCursor(TreeViewItem item)
		{
			return (bool)item.GetValue(IsUnderDragCursorProperty);
		}

		/// <summary>
		/// Sets if data is being dragged over
		/// </summary>
		internal static void SetIsUnderDragCursor(TreeViewItem item, bool value)
		{
			item.SetValue(IsUnderDragCursorProperty, value);
		}
	}

	#region ManipulateCollectionEventArgs Helper Class

	/// <summary>
	/// A class that wraps the arguments of the ProcessDrop event.
	/// </summary>
	public class ProcessDropEventArgs<ItemType> : EventArgs where ItemType : class
	{
		#region Data

		private ItemType dataItem;
		private DragDropEffects allowedEffects;
		/// <summary>
		/// Effects starts as DragDropEffects.None until a ProcessDrop handler sets it.
		/// </summary>
		private DragDropEffects effects;

		#endregion // Data

		#region Constructor

		/// <summary>
		/// Initializes a new instance of ProcessDropEventArgs.
		/// </summary>
		internal ProcessDropEventArgs(
			ItemType dataItem,
			DragDropEffects allowedEffects)
		{
			this.dataItem = dataItem;
			this.allowedEffects = allowedEffects;
		}

		#endregion // Constructor

		#region Public Properties / Exposed Functionality

		/// <summary>
		/// Returns the data object to be manipulated.
		/// </summary>
		public ItemType DataItem
		{
			get { return this.dataItem; }
		}

		/// <summary>
		/// Returns the drag and drop effects allowed by the drag and drop operation.
		/// </summary>
		public DragDropEffects AllowedEffects
		{
			get
			{
				return this.allowedEffects;
			}
		}

		/// <summary>
		/// Gets/sets the drag and drop effects that should be returned when the drag and
		/// drop operation is finished.
		/// </summary>
		public DragDropEffects Effects
		{
			get { return this.effects; }
			set { this.effects = value; }
		}

		#endregion // Public Properties / Exposed Functionality
	}

	#endregion // ManipulateCollectionEventArgs Helper Class
}
