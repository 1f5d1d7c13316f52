namespace Dorlalix.P5.Silverlight.ChartAnimationEditor.Animations
{
    /// <summary>
    /// Определяет элементы диаграммы.
    /// </summary>
    public enum DiagramElement
    {
        /// <summary>
        /// Диаграмм целиком.
        /// </summary>
        DiagramAll,
        /// <summary>
        /// Диаграмма столбцов
        /// </summary>
        DiagramBars,
        /// <summary>
        /// Диаграмма линий.
        /// </summary>
        DiagramLines,
        /// <summary>
        /// Диаграмма с множественными рядами.
        /// </summary>
        DiagramMultiple,
        /// <summary>
        /// Диаграмма круговой.
        /// </summary>
        DiagramCircles,
        /// <summary>
        /// Диаграмма лепестковая.
        /// </summary>
        DiagramRadar,
        /// <summary>
        /// Диаграмма с областями.
        /// </summary>
        DiagramAreas,
        /// <summary>
        /// Заголовок диаграммы.
        /// </summary>
        DiagramCaption,
        /// <summary>
        /// Все оси.
        /// </summary>
        Axises,
        /// <summary>
        /// Категорий ось.
        /// </summary>
        AxisCategory,
        /// <summary>
        /// Ось значения.
        /// </summary>
        AxisValue,
        /// <summary>
        /// Вторичная ось.
        /// </summary>
        AxisSecondary,
        /// <summary>
        /// Вторая ось категорий.
        /// </summary>
        AxisValue2 = 32,
        /// <summary>
        /// Всё оси заголовки.
        /// </summary>
        AxisesHeaders = 12,
        /// <summary>
        /// Категорий ось заголовки.
        /// </summary>
        AxisCategoryHeaders,
        /// <summary>
        /// Ось значения заголовки.
        /// </summary>
        AxisValueHeaders,
        /// <summary>
        /// Вторичная ось заголовки.
        /// </summary>
        AxisSecondaryHeaders,
        /// <summary>
        /// Вторая ось категорий заголовки.
        /// </summary>
        AxisValue2Headers = 33,
        /// <summary>
        /// Всё оси подписи.
        /// </summary>
        AxisesLabels = 16,
        /// <summary>
        /// Категорий ось подписи.
        /// </summary>
        AxisCategoryLabels,
        /// <summary>
        /// Ось значения подписи.
        /// </summary>
        AxisValueLabels,
        /// <summary>
        /// Вторичная ось подписи.
        /// </summary>
        AxisSecondaryLabels,
        /// <summary>
        /// Вторая ось категорий подписи.
        /// </summary>
        AxisValue2Labels = 34,
        /// <summary>
        /// Легенда.
        /// </summary>
        Legend = 20,
        /// <summary>
        /// Заголовки всех осей.
        /// </summary>
        AxisCaptions,
        /// <summary>
        /// Заголовок категорийной оси.
        /// </summary>
        AxisCategoryCaption,
        /// <summary>
        /// Заголовок оси значений.
        /// </summary>
        AxisValueCaption,
        /// <summary>
        /// Заголовок вторичной оси.
        /// </summary>
        AxisSecondaryCaption,
        /// <summary>
        /// Заголовок второй оси категорий.
        /// </summary>
        AxisValue2Caption = 35,
        /// <summary>
        /// Подписи данных на диаграмме.
        /// </summary>
        DiagramLabels = 25,
        /// <summary>
        /// Неопределённый тип реакции.
        /// </summary>
        Unknown,
        /// <summary>
        /// Серией.
        /// </summary>
        Serie,
        /// <summary>
        /// Областью графика.
        /// </summary>
        PlotArea,
        /// <summary>
        /// Серии.
        /// </summary>
        Series,
        /// <summary>
        /// Диаграммой.
        /// </summary>
        Diagram,
        /// <summary>
        /// Осями.
        /// </summary>
        Axes
    }
}
