namespace Dorlalix.P5.Wpf.Controls.ChartAnimationEditor
{
    /// <summary>
    /// Обработчик события изменения временной шкалы.
    /// </summary>
    public delegate void TimeLineChangedHandler();
}
