namespace Dorlalix.P5.Silverlight.Controls.ChartAnimationEditor
{
    /// <summary>
    /// This class contains data of quick selection control for source of data series. 
    /// </summary>
    public class SerieElement
    {
        /// <summary>
        /// Stays 0 unless set by the caller.
        /// </summary>
        public int Index
        {
            get;
            set;
        }

        public string Title
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, so an element can hold no chart type.
        /// </summary>
        public SeriesChartType? SerieType
        {
            get;
            set;
        }
    }
}
