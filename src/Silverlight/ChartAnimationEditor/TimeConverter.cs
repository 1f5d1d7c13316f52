using System.Windows.Controls;
using System.Windows;

namespace Dorlalix.P5.Silverlight.ChartAnimationEditor {
    /// <summary>
    /// Методы преобразования длительности  
    /// </summary>
    public static class TimeConverter {

        /// <summary>
        /// The scale is 100 pixels per second, so 1 pixel equals 10 ms.
        /// </summary>
        private const double SecondSize = 100;

        /// <summary>
        /// Шаг соответствует 1-й секунде времени.
        /// </summary>
        public const int TimePixelStep = 10;

        /// <summary>
        /// Значение, вычисляемого на Timeline
        /// </summary>
        public enum TimeValue
        {
            /// <summary>
            /// Параметр BeginTime
            /// </summary>
            BeginTime,
            /// <summary>
            /// Паратмете Duration
            /// </summary>
            DurationTime
        }

        /// <summary>
        /// Длительность в миллисекундах
        /// </summary>
        /// <param name="block"><see cref="FrameworkElement"/></param>
        /// <param name="timeValue"><see cref="TimeValue"/></param>
        /// <returns>Длительность в миллисекундах</returns>
        public static double GetMilliSeconds(FrameworkElement block, TimeValue timeValue)
        {
            switch (timeValue)
            {
                case TimeValue.BeginTime:
                    // Canvas.Left 250 gives 2500 ms. An unset Left is NaN, and NaN propagates.
                    return Canvas.GetLeft(block) * 1000 / SecondSize;
                case TimeValue.DurationTime:
                    // The extra pixel counts the right edge as part of the span. Width 99 gives
                    // 1000 ms, and width 0 gives 10 ms.
                    return (block.Width + 1) * 1000 / SecondSize;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Точка в пикселях на Canvas'е
        /// </summary>
        /// <param name="milliseconds">Длительность в миллисекундах</param>
        /// <returns>Точка на Canvas</returns>
        public static double GetPixels(double milliseconds)
        {
            //Это преобразование для координат пикселей, поэтому конечный
            //вариант x*10/1000 сокращаем на 10 и избегаем округления(#Pixel0#)
            //переделано в соотвествии с SecondSize = 100
            return milliseconds * SecondSize / 1000;
        }
    }
}
