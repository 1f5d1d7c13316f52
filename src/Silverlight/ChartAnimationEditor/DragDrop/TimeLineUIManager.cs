/*
 * Declares an empty class whose parameterless constructor does nothing.
 */
namespace Dorlalix.P5.Silverlight.ChartAnimationEditor.DragDrop
{
	public class TimeLineUIManager
	{
		public TimeLineUIManager()
		{
		}
	}
}
