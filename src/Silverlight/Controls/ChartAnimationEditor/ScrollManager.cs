/*
 * Finds the horizontal and vertical ScrollBar parts in the visual tree under a given root element
 * and republishes their Scroll events as HorizontalScroll and VerticalScroll. The lookup is lazy:
 * it runs when either bar property is read, or when a handler is added while no bar has been found
 * yet. Because the lookup forces layout through the root's parent, the root must already sit in
 * the tree. UpdateLocation replays a horizontal scroll to subscribers without user input.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Media;

namespace Dorlalix.P5.Silverlight.Controls.ChartAnimationEditor
{
    /// <summary>
    /// Менеджер скроллов.
    /// </summary>
    public class ScrollManager
    {
        private ScrollBar m_HorizontalScrollBar;
        private ScrollBar m_VerticalScrollBar;

        private FrameworkElement _rootVisual;

        /// <summary>
        /// ScrollViewer.
        /// </summary>
        public ScrollViewer Scroller { get; set; }

        /// <summary>
        /// Горизонтальный ScrollBar.
        /// </summary>
        public ScrollBar HorizontalScrollBar
        {
            get { 
                // If the lookup found no horizontal bar, this returns null, and each later read
                // repeats the lookup.
                if (m_HorizontalScrollBar == null)
                {
                    Initialize();
                }
                return m_HorizontalScrollBar;
            }
        }

        /// <summary>
        /// Вертикальный ScrollBar.
        /// </summary>
        public ScrollBar VerticalScrollBar
        {
            get { 
                if (m_VerticalScrollBar == null)
                {
                    Initialize();
                }
                return m_VerticalScrollBar;
            }
        }
       
        /// <summary>
        /// Событие скроллирования по горизонтали.
        /// </summary>
        public event ScrollEventHandler HorizontalScroll
        {
            add
            {
                // The lookup runs here only while neither bar has been found. If only one bar was
                // found earlier, subscribing does not search for the missing one again, though
                // reading its property still retries.
                if (m_VerticalScrollBar == null && m_HorizontalScrollBar == null)
                {
                    Initialize();
                }
                horizontalScrollHandler += value;
            }
            remove
            {
                horizontalScrollHandler -= value;
            }
        }

        /// <summary>
        /// Событие скроллирования по вертикали.
        /// </summary>
        public event ScrollEventHandler VerticalScroll
        {
            add
            {
                if (m_VerticalScrollBar == null && m_HorizontalScrollBar == null)
                {
                    Initialize();
                }
                verticalScrollHandler += value;
            }
            remove
            {
                verticalScrollHandler -= value;
            }
        }

        /// <summary>
        /// Subscriber lists behind the custom events. The forwarders attached to the bars read
        /// these fields at scroll time.
        /// </summary>
        private ScrollEventHandler horizontalScrollHandler, verticalScrollHandler;

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="ScrollManager"/>.
        /// </summary>
        /// <param name="rootVisual">Визуальный элемент.</param>
        public ScrollManager(FrameworkElement rootVisual)
        {
            // Only the root is stored here. No lookup happens yet, so the visual tree need not
            // exist when the manager is created.
            _rootVisual = rootVisual;
        }

        /// <summary>
        /// Выполняет инициализацию.
        /// </summary>
        private void Initialize()
        {
            ((FrameworkElement)_rootVisual.Parent).UpdateLayout();
            // Relies on the forced layout above so that the template parts exist. Only the direct
            // children of the root's first visual child are scanned, so scroll bars nested deeper
            // are not found.
            var child = (FrameworkElement)VisualTreeHelper.GetChild(_rootVisual, 0);
            var childrenCount = VisualTreeHelper.GetChildrenCount(child);
            for (int i = 0; i < childrenCount; i++)
            {
                if (VisualTreeHelper.GetChild(child, i) is ScrollBar)
                {
                    var item = (ScrollBar)VisualTreeHelper.GetChild(child, i);

                    // Only the first horizontal and the first vertical bar met are kept; later
                    // bars of the same orientation are ignored.
                    if (item.Orientation == Orientation.Horizontal && m_HorizontalScrollBar == null)
                    {
                        m_HorizontalScrollBar = item;
                        // Scroll events are forwarded through the handler fields, so handlers
                        // added after this point are still called. A bar already found is
                        // skipped, so calling Initialize again attaches no second forwarder.
                        m_HorizontalScrollBar.Scroll += delegate(object o, ScrollEventArgs e)
                        {
                            if (horizontalScrollHandler != null)
                            {
                                horizontalScrollHandler(o, e);
                            }
                        };
                    }
                    else if (item.Orientation == Orientation.Vertical && m_VerticalScrollBar == null)
                    {
                        m_VerticalScrollBar = item;
                        m_VerticalScrollBar.Scroll += delegate(object o, ScrollEventArgs e)
                        {
                            if (verticalScrollHandler != null)
                            {
                                verticalScrollHandler(o, e);
                            }
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Обновляет контрол.
        /// </summary>
        public void UpdateLocation()
        {
            if (horizontalScrollHandler != null)
            {
                // Replays a scroll to horizontal subscribers as ThumbTrack with a new value of 0
                // and the bar as sender. Reading HorizontalScrollBar here may run the lookup
                // first. No vertical event is raised.
                horizontalScrollHandler(HorizontalScrollBar, new ScrollEventArgs(ScrollEventType.ThumbTrack, 0));
            }
        }
    }
}
