/*
 * Pins down AnimationsHelper.IsAvailableAnimation with at least one allowed or refused effect for
 * each kind of diagram element, so any change to how effects are grouped by element kind fails
 * here.
 */
using Dorlalix.P5.Silverlight.ChartAnimationEditor.Animations;
using Dorlalix.P5.Silverlight.Controls;
using Xunit;

namespace ChartAnimationEditor.Tests
{
	public class AnimationsHelperTests
	{
		[Fact]
		public void IsAvailableAnimation_FollowsTheElementKind()
		{
			// A series: every effect but the turns.
			Assert.False(AnimationsHelper.IsAvailableAnimation(DiagramElement.Serie, ChartEffectAnimation.TurnsClock));
			// ShowLeft is the effect that separates a series from an axis value or a caption,
			// since both of those refuse the shows.
			Assert.True(AnimationsHelper.IsAvailableAnimation(DiagramElement.Serie, ChartEffectAnimation.ShowLeft));
			Assert.True(AnimationsHelper.IsAvailableAnimation(DiagramElement.Serie, ChartEffectAnimation.GrowingTop));
			// An axis: no turns, no shows.
			Assert.False(AnimationsHelper.IsAvailableAnimation(DiagramElement.AxisValue, ChartEffectAnimation.TurnsAntiClock));
			// Each refused group is checked with one of its two directions: TurnsAntiClock stands
			// for the turns, ShowRight for the shows.
			Assert.False(AnimationsHelper.IsAvailableAnimation(DiagramElement.AxisValue, ChartEffectAnimation.ShowRight));
			Assert.True(AnimationsHelper.IsAvailableAnimation(DiagramElement.AxisValue, ChartEffectAnimation.MovingTop));
			// A caption: turns, but no shows.
			Assert.True(AnimationsHelper.IsAvailableAnimation(DiagramElement.DiagramCaption, ChartEffectAnimation.TurnsClock));
			Assert.False(AnimationsHelper.IsAvailableAnimation(DiagramElement.DiagramCaption, ChartEffectAnimation.ShowLeft));
			// Unknown: nothing.
			Assert.False(AnimationsHelper.IsAvailableAnimation(DiagramElement.Unknown, ChartEffectAnimation.Appearance));
		}
	}
}
