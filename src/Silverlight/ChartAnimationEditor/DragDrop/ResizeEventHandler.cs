using System.Windows;

namespace Dorlalix.P5.Silverlight.ChartAnimationEditor.DragDrop
{
    /// <summary>
    /// Обработчик изменения размера элемента управления.
    /// </summary>
    /// <param name="element">Элемент управления размер которого изменён.</param>
    public delegate void ResizeEventHandler(UIElement element);
}
