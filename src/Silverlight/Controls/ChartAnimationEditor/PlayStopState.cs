namespace Dorlalix.P5.Silverlight.Controls.ChartAnimationEditor
{
    /// <summary>
    /// Состояние Play/Stop
    /// </summary>
    public enum PlayStopState
    {
        /// <summary>
        /// В состоянии Play
        /// </summary>
        Play,

        /// <summary>
        /// В состоянии Stop
        /// </summary>
        Stop
    }
}
