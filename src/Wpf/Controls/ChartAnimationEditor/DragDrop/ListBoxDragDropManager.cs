/*
 * Manages dragging within a WPF ListBox whose entries are ListBoxItems holding TimeLineItem
 * content, and dropping tree nodes onto it. Setting ListBox hooks the preview mouse and drag
 * events. A left press over an item, but not over a scrollbar, a remove button or a resizer,
 * records that item. The next mouse move with the button still held runs a blocking DoDragDrop
 * between InitializeDragOperation and FinishDragOperation, while a DragAdorner follows the cursor.
 * Drop either builds a new TimeLineItem from a TreeViewItem or moves the recorded ListBoxItem to
 * the index under the cursor, and the TimeLineChanged, ItemAdded and ItemRemoved events report
 * edits to listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Dorlalix.P5.Silverlight.ChartAnimationEditor.DragDrop;
using Dorlalix.P5.Silverlight.ChartAnimationEditor.Animations;
using Dorlalix.P5.Silverlight.Controls;
using Dorlalix.P5.Silverlight.Controls.ChartAnimationEditor;
using Dorlalix.P5.Wpf.ChartAnimationEditor.Utilities;

namespace Dorlalix.P5.Wpf.Controls.ChartAnimationEditor.DragDrop
{
    /// <summary>
    /// This class manages the drag and drop functionality for
    /// a ListBox control that contains items of the specified type.
    /// </summary>
    ///
    public class ListBoxDragDropManager<ItemType> where ItemType : class
    {
        #region Public Members

        /// <summary>
        /// Its AdornerLayer hosts the drag adorner; it is dereferenced without a null check
        /// whenever a drag starts with the adorner enabled.
        /// </summary>
        public AdornerDecorator AdornerDecorator { get; set; }

        /// <summary>
        /// Raised with no arguments after an item is added and whenever any wired item raises
        /// Changed.
        /// </summary>
        public event TimeLineChangedHandler TimeLineChanged;

        /// <summary>
        /// Raised with the removed TimeLineItem as sender, after the buttons panel has been
        /// refreshed.
        /// </summary>
        public event EventHandler ItemRemoved;

        /// <summary>
        /// Raised with the ListBox as sender and null arguments, after the new entry is in Items.
        /// </summary>
        public event EventHandler ItemAdded;

        #endregion // Public Interface

        #region Data

        // True when a mouse button is clicked, and the mouse was
        // not captured by some other control.
        private bool canInitiateDrag;

        // Used when previewing a drop, during a drag/drop operation.
        private DragAdorner dragAdorner;

        // Used to render the eyeball drag feedback adorner.
        private double dragAdornerOpacity;

        // True when a drag operation is being managed.
        private bool isDragInProgress;

        // The ListBox that the mouse-drag occurred in.
        private ListBox m_ListBox;

        // Drags must start by pressing the left mouse button over this point.
        private Point ptMouseDown;

        // True to show a "drag eyeballs" adorner during a drag-drop operation.
        private bool showDragAdorner;
        /// <summary>
        /// Backing field for ParentLayoutElement, the element whose resizes are pushed to every
        /// item and from which each item's point transform is measured.
        /// </summary>
        private FrameworkElement m_ParentLayoutElement;
        /// <summary>
        /// The ListBoxItem captured on mouse down; null blocks a drag from starting and makes Drop
        /// ignore non-tree data.
        /// </summary>
        private ListBoxItem m_ItemToDrag;
        /// <summary>
        /// Makes sure SelectionChanged is subscribed once only, whichever AddItemToTimeLine
        /// overload runs first.
        /// </summary>
        private bool m_IsListBoxHandled; 

        #endregion // Data

        #region Constructors

        /// <summary>
        /// Initializes a new instance of ListBoxDragManager.
        /// </summary>
        public ListBoxDragDropManager()
        {
            this.canInitiateDrag = false;
            // Opacity above zero is what lets ShowDragAdornerResolved return true, so the adorner
            // is on by default.
            this.dragAdornerOpacity = 0.7;
            this.showDragAdorner = true;
        }
        /// <summary>
        /// Initializes a new instance of ListBoxDragManager.
        /// </summary>
        public ListBoxDragDropManager(ListBox listBox)
            : this()
        {
            // Assigning through the property setter attaches the mouse and drag handlers.
            this.ListBox = listBox;
        }

        #endregion // Constructors

        #region  ListBox Properties

        /// <summary>
        /// Read-only here, so it keeps the constructor value of 0.7.
        /// </summary>
        public double DragAdornerOpacity
        {
            get { return this.dragAdornerOpacity; }
        }
        /// <summary>
        /// Returns true when a drag operation is currently being managed.
        /// </summary>
        public bool IsDragInProgress
        {
            get { return this.isDragInProgress; }
            // Only InitializeDragOperation and FinishDragOperation change the flag.
            private set
            {
                this.isDragInProgress = value;
            }
        }

        /// <summary>
        /// Passed to AnimationsHelper both to compute a new item's Apply value and to refresh the
        /// panel after an item is removed.
        /// </summary>
        public StackPanel ButtonsContainer { get; set; }

        /// <summary>
        /// Handed to every TimeLineItem this manager creates or positions.
        /// </summary>
        public ScrollManager ScrollManager { get; set; }

        

        public FrameworkElement ParentLayoutElement
        {
            get
            {
                return this.m_ParentLayoutElement;
            }
            set
            {
                // Detaching from the previous element stops its resizes from updating items that
                // now belong to another layout.
                if (this.m_ParentLayoutElement != null && this.m_ParentLayoutElement != value)
                {
                    this.m_ParentLayoutElement.SizeChanged -= onBorderSize_Change;
                }

                this.m_ParentLayoutElement = value;

                if (this.m_ParentLayoutElement != null)
                {
                    this.m_ParentLayoutElement.SizeChanged += onBorderSize_Change;
                }
            }
        }

        /// <summary>
        /// The drag adorner is attached to this element, and cursor positions for the adorner
        /// offsets are measured relative to it.
        /// </summary>
        public FrameworkElement AdornedElement { get; set; }

        /// <summary>
        /// Returns the ListBox that the mouse-drag occurred in.
        /// </summary>
        public ListBox ListBox
        {
            get { return this.m_ListBox; }
            set
            {
                // Swapping the list during DoDragDrop would leave handlers and m_ItemToDrag
                // pointing at the old list.
                if (this.IsDragInProgress)
                {
                    throw new InvalidOperationException("Cannot set the ListBox property during a drag operation.");

                }

                // Unhooks all six handlers from the previous list so it no longer drives this
                // manager.
                if (this.m_ListBox != null)
                {
                    this.m_ListBox.PreviewMouseLeftButtonDown -= this.ListBox_PreviewMouseLeftButtonDown;
                    this.m_ListBox.PreviewMouseMove -= this.ListBox_PreviewMouseMove;
                    this.m_ListBox.DragOver -= this.ListBox_DragOver;
                    this.m_ListBox.DragLeave -= this.ListBox_DragLeave;
                    this.m_ListBox.DragEnter -= this.ListBox_DragEnter;
                    this.m_ListBox.Drop -= this.ListBox_Drop;
                }

                this.m_ListBox = value;

                if (this.m_ListBox != null)
                {
                    // Without AllowDrop, DragEnter, DragOver and Drop are never raised on the
                    // list.
                    if (!this.m_ListBox.AllowDrop)
                    {
                        this.m_ListBox.AllowDrop = true;
                    }

                    // Preview events tunnel, so the manager sees the press and moves before the
                    // ListBoxItems handle them.
                    this.m_ListBox.PreviewMouseLeftButtonDown += this.ListBox_PreviewMouseLeftButtonDown;
                    this.m_ListBox.PreviewMouseMove += this.ListBox_PreviewMouseMove;
                    this.m_ListBox.DragOver += this.ListBox_DragOver;
                    this.m_ListBox.DragLeave += this.ListBox_DragLeave;
                    this.m_ListBox.DragEnter += this.ListBox_DragEnter;
                    this.m_ListBox.Drop += this.ListBox_Drop;
                }
            }
        }
        /// <summary>
        /// Gets/sets whether a drag adorner is displayed when dragging
        /// within the ListBox managed by this instance.
        /// </summary>
        public bool ShowDragAdorner
        {
            get { return this.showDragAdorner; }
            set
            {
                if (this.IsDragInProgress)
                {
                    throw new InvalidOperationException("Cannot set the ShowDragAdorner property during a drag operation.");
                }

                this.showDragAdorner = value;
            }
        }
        #endregion // Properties

        #region ListBox_PreviewMouseLeftButtonDown

        private void ListBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //if mouse was over scroller or button - drag manager shouldn't work
            if (this.IsMouseOverScrollbar || this.IsMouseOverButton)
            {
                this.canInitiateDrag = false;
                return;
            }

            // True only when the left button is down, an item is under the cursor and the cursor
            // is not over that item's Resizer.
            this.canInitiateDrag = this.CanStartDragOperation;
            if (this.canInitiateDrag)
            {
                this.ptMouseDown = e.GetPosition(this.ListBox);
                m_ItemToDrag = ItemUnderDragCursor;
                return;
            }

            // A far-away sentinel for the press point; InitializeAdornerLayer replaces it with the
            // grab point when a drag actually starts.
            this.ptMouseDown = new Point(-10000, -10000);
        }

        /// <summary>
        /// Builds a TimeLineItem from a tree node and inserts it at the cursor. The node's Name is
        /// parsed case-insensitively as a DiagramElement, and an empty Name means Serie.
        /// </summary>
        public void AddItemToTimeLine(System.Windows.Controls.TreeViewItem tvItem)
        {
            if (!this.m_IsListBoxHandled)
            {
                this.ListBox.SelectionChanged += this.ListBox_SelectedValueChanged;
                this.m_IsListBoxHandled = true;
            }

            DiagramElement element = string.IsNullOrEmpty(tvItem.Name) 
                ? DiagramElement.Serie 
                : (DiagramElement)Enum.Parse(typeof(DiagramElement), tvItem.Name, true);

            SerieElement serie = null;
            // A Serie node carries its SerieElement in Tag. A Series node gets a placeholder with
            // Index -1 titled by its header. Any other element leaves serie null.
            if (element == DiagramElement.Serie)
            {
                serie = (SerieElement)tvItem.Tag;
            }
            else if (element == DiagramElement.Series)
            {
                serie = new SerieElement() { Index = -1, Title = tvItem.Header.ToString() };   
            }

            TimeLineItem item = null;
            // A plain TextBlock header passes only its text; an ExtendedTextBlock header is cloned
            // and passed with an extra value of 100.
            if (tvItem.Header is TextBlock)
            {
                item = new TimeLineItem(((TextBlock)tvItem.Header).Text, ListBox.Width, element)
                {
                    List = ListBox,
                    Animation = ChartEffectAnimation.None,
                    AnimationImageName = ChartEffectAnimation.None,
                    Apply = AnimationsHelper.GetApplyValue(ButtonsContainer),
                    ParentScrollManager = ScrollManager,
                    Serie = serie
                };

            }
            else if (tvItem.Header is Dorlalix.P5.Silverlight.Controls.ChartHolder.ExtendedTextBlock)
            {
                item = new TimeLineItem(((Dorlalix.P5.Silverlight.Controls.ChartHolder.ExtendedTextBlock)tvItem.Header).Clone(), ListBox.Width, 100, element)
                {
                    List = ListBox,
                    Animation = ChartEffectAnimation.None,
                    AnimationImageName = ChartEffectAnimation.None,
                    Apply = AnimationsHelper.GetApplyValue(ButtonsContainer),
                    ParentScrollManager = ScrollManager,
                    Serie = serie
                };
            }

            // Wires Changed to TimeLineChanged and Removed to the buttons refresh, using the
            // element captured now.
            InitializeItemEvents(item, element);

            ListBoxItem lbi = new ListBoxItem { Content = item };
            item.Parent = lbi;
            // With the cursor over entry 2, the new entry takes index 2 and the old one moves to
            // 3; with no entry under the cursor it is appended.
            if (ItemUnderDragCursor == null)
            {
                this.ListBox.Items.Add(lbi);
            }
            else
            {
                ListBox.Items.Insert(this.ListBox.Items.IndexOf(ItemUnderDragCursor), lbi);
            }

            if (this.TimeLineChanged != null)
            {
                this.TimeLineChanged();
            }
            // A layout pass puts the new entry into the visual tree before its transform is taken.
            this.ListBox.UpdateLayout();
            //count textblock transform for adorner
            GeneralTransform textBlockTransform = this.ParentLayoutElement.TransformToVisual(lbi);
            item.PointTransform = textBlockTransform;
            // The parent's right edge (ActualWidth, 0) mapped into the entry's coordinates gives
            // the offset. With a pure shift of 20 px and a width of 300, this is 280.
            item.TextBlockOffset = textBlockTransform.Transform(new Point(this.ParentLayoutElement.ActualWidth, 0)).X;

            if (this.ItemAdded != null)
            {
                this.ItemAdded(ListBox, null);
            }

            // Selects whichever entry lies under the cursor after layout; -1 clears the selection
            // when the cursor is over none.
            ListBox.SelectedIndex = IndexUnderDragCursor;

        }

        /// <summary>
        /// Appends an existing TimeLineItem without wiring its events; InitializeItemEvents or
        /// InitializeSerieItemEvents do that separately.
        /// </summary>
        public void AddItemToTimeLine(TimeLineItem item)
        {
            if (!this.m_IsListBoxHandled)
            {
                this.ListBox.SelectionChanged += this.ListBox_SelectedValueChanged;
                this.m_IsListBoxHandled = true;
            }

            ListBoxItem lbi = new ListBoxItem { Content = item };
            item.Parent = lbi;
            ListBox.Items.Add(lbi);

            if (this.TimeLineChanged != null)
            {
                this.TimeLineChanged();
            }

            // Background priority runs after pending layout and render work, so the transform is
            // taken once the new entry has been laid out.
            ListBox.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new System.Windows.Threading.DispatcherOperationCallback(arg => SetPointTransform(item)), null);

            if (this.ItemAdded != null)
            {
                this.ItemAdded(ListBox, null);
            }

        }

        /// <summary>
        /// Unlike the tree-node path, this measures from the parent into the TimeLineItem itself
        /// rather than into its ListBoxItem, and also resets ParentScrollManager.
        /// </summary>
        object SetPointTransform(object obj)
        {
            TimeLineItem item = (TimeLineItem)obj;
            //count textblock transform for adorner
            GeneralTransform textBlockTransform = this.ParentLayoutElement.TransformToDescendant(item);
            item.PointTransform = textBlockTransform;
            item.TextBlockOffset = textBlockTransform.Transform(new Point(this.ParentLayoutElement.ActualWidth, 0)).X;
            item.ParentScrollManager = ScrollManager;
            return null;
        }

        void ListBox_SelectedValueChanged(object o, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                ListBoxItem sel_lBoxItem = (ListBoxItem)e.AddedItems[0];
                //count textblock transform for adorner
                GeneralTransform textBlockTransform = sel_lBoxItem.TransformToAncestor(this.ParentLayoutElement);
                Point p = textBlockTransform.Transform(new Point(0, 0));
            }
        }

        /// <summary>
        /// The element passed in is captured, so removal refreshes the buttons panel for the
        /// element the item had when it was added.
        /// </summary>
        public void InitializeItemEvents(Dorlalix.P5.Silverlight.ChartAnimationEditor.DragDrop.TimeLineItem item, DiagramElement element)
        {
            item.Changed += delegate(object o, EventArgs e)
            {
                if (this.TimeLineChanged != null)
                {
                    this.TimeLineChanged();
                }
            };

            item.Removed += delegate(object o, EventArgs e)
            {
                AnimationsHelper.UpdateButtonsPanel(ButtonsContainer, ListBox, element);

                if (this.ItemRemoved != null)
                {
                    this.ItemRemoved(item, null);
                }
            };
        }

        public void InitializeSerieItemEvents(TimeLineItem item)
        {
            item.Changed += delegate(object o, EventArgs e)
            {
                if (this.TimeLineChanged != null)
                {
                    this.TimeLineChanged();
                }
            };

            item.Removed += delegate(object o, EventArgs e)
            {
                // Reads item.Element when removal happens, not when the events are wired.
                AnimationsHelper.UpdateButtonsPanel(ButtonsContainer, ListBox, item.Element);

                if (this.ItemRemoved != null)
                {
                    this.ItemRemoved(item, null);
                }
            };
        }

        #endregion // ListBox_PreviewMouseLeftButtonDown

        #region ListBox_PreviewMouseMove

        private void ListBox_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // No distance threshold applies: the first move after a valid press starts the drag,
            // while the left button is still held.
            if (!this.canInitiateDrag || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            if (this.m_ItemToDrag == null)
            {
                return;
            }

            // The adorner is created before DoDragDrop. The layer is null when the adorner is
            // disabled or the grab point could not be read, so Finish skips removing it.
            AdornerLayer adornerLayer = this.ShowDragAdornerResolved ?
                    this.InitializeAdornerLayer(m_ItemToDrag) :
                    null;

            // DoDragDrop blocks until the drop or cancel is handled, so these three calls run in
            // order and FinishDragOperation sees the final state.
            this.InitializeDragOperation(m_ItemToDrag);
            this.PerformDragOperation();
            this.FinishDragOperation(m_ItemToDrag, adornerLayer);
        }

        

        private void ListBox_DragOver(object sender, DragEventArgs e)
        {
            // Reports Move so the source sees a permitted effect while hovering the list.
            e.Effects = DragDropEffects.Move;

            if (this.ShowDragAdornerResolved)
            {
                // Both the adorner and the dragged item's block follow the cursor.
                this.UpdateDragAdornerLocation();
            }
        }

        #endregion // ListBox_DragOver

        #region ListBox_DragLeave

        void ListBox_DragLeave(object sender, DragEventArgs e)
        {
            // IsMouseOver tests descendant bounds, so this removes the dragged entry only once the
            // cursor is truly outside the list; Drop later reinserts it through its not-contained
            // branch.
            if (!this.IsMouseOver(this.ListBox))
            {
                this.m_ListBox.Items.Remove(this.m_ItemToDrag);
            }
        }

        #endregion // ListBox_DragLeave

        #region ListBox_DragEnter

        void ListBox_DragEnter(object sender, DragEventArgs e)
        {
            // Move and Link match the effects PerformDragOperation allows.
            e.Effects = DragDropEffects.Move | DragDropEffects.Link;

            if (this.dragAdorner != null)
            {
                this.UpdateDragAdornerLocation();
            }
        }

        #endregion // ListBox_DragEnter

        #region ListBox_Drop

        private void ListBox_Drop(object sender, DragEventArgs e)
        {
            // Tree nodes dragged in from elsewhere become new entries, and the move logic below is
            // skipped.
            if (e.Data.GetDataPresent(typeof(TreeViewItem)))
            {
                this.AddItemToTimeLine(e.Data.GetData(typeof(TreeViewItem)) as TreeViewItem);
                return;
            }

            if (this.m_ItemToDrag == null)
            {
                return;
            }

            int indexToRemove;
            int indexToInsert;

            // The dragged entry is still in the list, so this is a reorder.
            if (this.m_ListBox.Items.Contains(this.m_ItemToDrag))
            {
                indexToRemove = this.m_ListBox.Items.IndexOf(this.m_ItemToDrag);
                indexToInsert = this.IndexUnderDragCursor;

                // With no entry under the cursor, an empty list gets index 0; otherwise the drop
                // lands outside every entry and is ignored.
                if (indexToInsert < 0)
                {
                    if (this.m_ListBox.Items.Count == 0)
                    {
                        indexToInsert = 0;
                    }
                    else if (indexToRemove < 0)
                    {
                        indexToInsert = this.m_ListBox.Items.Count;
                    }
                    else // the user is  dragging outside the bounds of the listbox
                    {
                        return;
                    }
                }

                // Dragging onto self - don't move anything.
                if (indexToRemove == indexToInsert)
                {
                    return;
                }

                // The insert index is taken before removal. For A,B,C,D with A dropped over C,
                // removing gives B,C,D and inserting at 2 gives B,C,A,D, so a downward move lands
                // after the hovered entry.
                if (indexToRemove > -1)
                {
                    this.m_ListBox.Items.RemoveAt(indexToRemove);
                    this.m_ListBox.Items.Insert(indexToInsert, this.m_ItemToDrag);
                }
                else
                {
                    this.m_ListBox.Items.Insert(indexToInsert, this.m_ItemToDrag);
                }
            }
            else
            {
                // The entry was removed by DragLeave, so it goes back under the cursor or at the
                // end.
                indexToInsert = this.IndexUnderDragCursor;

                if (indexToInsert < 0)
                {
                    indexToInsert = this.m_ListBox.Items.Count;
                }

                this.m_ListBox.Items.Insert(indexToInsert, this.m_ItemToDrag);
            }
        }

        #endregion // ListBox_Drop

        #region Generic Help

        /// <summary>
        /// Pushes the parent's new width to every TimeLineItem so their blocks rescale with the
        /// layout.
        /// </summary>
        void onBorderSize_Change(object sender, SizeChangedEventArgs args)
        {
            foreach (TimeLineItem item in ListBox.Items.Cast<ListBoxItem>().Select(x => x.Content as TimeLineItem))
            {
                item.Update(args.NewSize.Width);
            }
        }

        #endregion // Generic Help

        #region IsMouseOver

        /// <summary>
        /// Returns true if the mouse cursor is over the specified element.
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        private bool IsMouseOver(FrameworkElement target)
        {
            // We need to use MouseUtilities to figure out the cursor
            // coordinates because, during a drag-drop operation, the WPF
            // mechanisms for getting the coordinates behave strangely.

            Rect bounds = VisualTreeHelper.GetDescendantBounds(target);
            // Bounds come from the target's own coordinate space, so the cursor must be measured
            // relative to the same target.
            Point mousePos = MouseUtilities.GetMousePosition(target);

            return bounds.Contains(mousePos);
        }

        #endregion // IsMouseOver

        #region CanStartDragOperation

        private bool CanStartDragOperation
        {
            get
            {
                if (Mouse.LeftButton != MouseButtonState.Pressed)
                {
                    return false;
                }

                if (this.ItemUnderDragCursor == null)
                {
                    return false;
                }

                // Pressing on an item's Resizer is left to the item itself rather than starting a
                // reorder.
                return !this.IsMouseOver(((TimeLineItem)this.ItemUnderDragCursor.Content).Resizer);
            }
        }

        #endregion // CanStartDragOperation

        #region FinishDragOperation

        private void FinishDragOperation(ListBoxItem draggedItem, AdornerLayer adornerLayer)
        {
            // Clearing the attached flag lets styles triggered on it revert.
            ListBoxItemDragState.SetIsBeingDragged(draggedItem, false);
            this.IsDragInProgress = false;

            if (adornerLayer != null)
            {
                // The adorner is removed only from the layer it was added to; without a layer,
                // dragAdorner stays set.
                adornerLayer.Remove(this.dragAdorner);
                this.dragAdorner = null;
            }

            ((TimeLineItem)draggedItem.Content).StopDraggindOperation();
            m_ItemToDrag = null;
        }

        #endregion // FinishDragOperation

        #region IndexUnderDragCursor

        private int IndexUnderDragCursor
        {
            get
            {
                // Linear scan; the first entry whose bounds hold the cursor wins, and -1 means
                // none does.
                foreach (ListBoxItem x in this.m_ListBox.Items)
                {
                    if (this.IsMouseOver(x))
                    {
                        return this.m_ListBox.Items.IndexOf(x);
                    }
                }

                return -1;
            }
        }

        #endregion // IndexUnderDragCursor

        #region ItemUnderDragCursor

        private ListBoxItem ItemUnderDragCursor
        {
            get
            {
                // Same test as IndexUnderDragCursor, but returns the entry itself, or null.
                return this.ListBox.Items.Cast<ListBoxItem>().FirstOrDefault(x => this.IsMouseOver(x));
            }
        }


        #endregion // ItemUnderDragCursor

        #region InitializeAdornerLayer

        private AdornerLayer InitializeAdornerLayer(ListBoxItem itemToDrag)
        {
            // Create a brush which represents the list item being dragged.
            VisualBrush brush = new VisualBrush(itemToDrag);

            // Create the adorner which represents the list item being dragged.
            this.dragAdorner = new DragAdorner(this.AdornedElement, itemToDrag.RenderSize, brush);

            // Set the drag adorners opacity.
            this.dragAdorner.Opacity = this.DragAdornerOpacity;

            try
            {
                // Replaces the press point with the grab point inside the item, so the adorner
                // keeps the same offset under the cursor. If this throws, the drag proceeds with
                // no adorner layer.
                this.ptMouseDown = MouseUtilities.GetMousePosition(itemToDrag);
            }
            catch (Exception)
            {
                return null;
            }

            AdornerLayer layer =
                        this.AdornerDecorator.AdornerLayer;
            layer.Add(this.dragAdorner);
            this.m_ItemToDrag = itemToDrag;

            return layer;
        }

        #endregion // InitializeAdornerLayer

        #region InitializeDragOperation

        private void InitializeDragOperation(ListBoxItem itemToDrag)
        {
            // Clearing canInitiateDrag here keeps moves during the blocking DoDragDrop from
            // starting a second drag.
            this.IsDragInProgress = true;
            this.canInitiateDrag = false;
            ListBoxItemDragState.SetIsBeingDragged(itemToDrag, true);
        }

        #endregion // InitializeDragOperation

        #region IsMouseOverScrollbar

        /// <summary>
        /// Returns true if the mouse cursor is over a scrollbar in the ListBox.
        /// </summary>
        private bool IsMouseOverScrollbar
        {
            get
            {
                // Mouse position relative to ListBox
                Point ptMouse = MouseUtilities.GetMousePosition(this.ListBox);

                // Hit-tests at the cursor and walks up from the hit visual; any ScrollBar ancestor
                // counts.
                HitTestResult res = VisualTreeHelper.HitTest(this.ListBox, ptMouse);
                if (res == null)
                    return false;

                DependencyObject depObj = res.VisualHit;
                while (depObj != null)
                {
                    if (depObj is ScrollBar)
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

        private bool IsMouseOverButton
        {
            get
            {
                // True when the cursor is over the RemoveButton of any entry, so a click on it is
                // not taken as a drag.
                return this.ListBox.Items.Cast<ListBoxItem>().FirstOrDefault(x => this.IsMouseOver(((TimeLineItem)x.Content).RemoveButton)) != null;
            }
        }

        #endregion // IsMouseOverScrollbar

        #region PerformDragOperation

        private void PerformDragOperation()
        {
            DragDropEffects allowedEffects = DragDropEffects.Move | DragDropEffects.Link;
            // The ListBoxItem itself is the drag data. It is selected only when the drop reported
            // an effect other than None.
            if (this.m_ItemToDrag != null && System.Windows.DragDrop.DoDragDrop(this.ListBox, this.m_ItemToDrag, allowedEffects) != DragDropEffects.None)
            {
                this.ListBox.SelectedItem = m_ItemToDrag;
            }
        }

        #endregion // PerformDragOperation

        #region ShowDragAdornerResolved

        /// <summary>
        /// Returns true if a drag adorner should be displayed.
        /// Takes the ShowDragAdorner and DragAdornerOpacity properties into consideration.
        /// </summary>
        private bool ShowDragAdornerResolved
        {
            get
            {
                // A zero opacity turns the adorner off as fully as ShowDragAdorner = false.
                return this.ShowDragAdorner && this.DragAdornerOpacity > 0.0;
            }
        }

        #endregion // ShowDragAdornerResolved

        #region UpdateDragAdornerLocation

        private void UpdateDragAdornerLocation()
        {
            if (this.dragAdorner != null)
            {
                Point ptCursor = MouseUtilities.GetMousePosition(this.AdornedElement);

                // Offsets are the cursor position minus the grab point. Grabbed at (30,10) with
                // the cursor at (200,50), the adorner sits at (170,40).
                double left = ptCursor.X - this.ptMouseDown.X;
                double top = ptCursor.Y - this.ptMouseDown.Y;
                this.dragAdorner.SetOffsets(left, top);

                TimeLineItem tli = (TimeLineItem)this.m_ItemToDrag.Content;
                // Also moves the dragged item's block to the cursor position inside its MainPanel.
                tli.UpdateBlockLocation(MouseUtilities.GetMousePosition(tli.MainPanel));
            }
        }

        #endregion // UpdateDragAdornerLocation

    }

    /// <summary>
    /// An attached flag that styles can trigger on. Its setter is internal, so only this assembly
    /// changes it.
    /// </summary>
    public static class ListBoxItemDragState
    {
        /// <summary>
        ///  A read-only attached property that indicates if the data item associated with
        ///  this ListBoxItem is currently being dragged.
        /// </summary>
        public static readonly DependencyProperty IsBeingDraggedProperty =
            DependencyProperty.RegisterAttached(
                "IsBeingDragged",
                typeof(bool),
                typeof(ListBoxItemDragState),
                new UIPropertyMetadata(false));

        /// <summary>
        /// Sets if data is being dragged
        /// </summary>
        internal static void SetIsBeingDragged(ListBoxItem item, bool value)
        {
            // Set to true by InitializeDragOperation and back to false by FinishDragOperation.
            item.SetValue(IsBeingDraggedProperty, value);
        }
    }
}
