using System.Windows;



namespace Dorlalix.P5.Silverlight.ChartAnimationEditor.DragDrop
{
    /// <summary>
    /// Обработчик успешного перетаскивания элемента управления.
    /// </summary>
    /// <param name="sender">Перетаскиваемый элемент управления.</param>
    public delegate void DragDropEventHandler(UIElement sender);
}
