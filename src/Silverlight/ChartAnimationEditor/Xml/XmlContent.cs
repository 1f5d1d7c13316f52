/*
 * Holds one timeline entry: the animation, the diagram element, the begin time and duration
 * returned by TimeConverter.GetMilliSeconds, an optional apply mode and a series. The constants
 * name the XML attributes for these values. The animation, element and times are fixed at
 * construction, while Apply and SerieElement can still be set afterwards.
 */
using System;
using System.Windows.Controls;
using Dorlalix.P5.Silverlight.ChartAnimationEditor.Animations;
using Dorlalix.P5.Silverlight.Controls;
using Dorlalix.P5.Silverlight.Controls.ChartAnimationEditor;

namespace Dorlalix.P5.Silverlight.ChartAnimationEditor.Xml
{
	public class XmlContent
	{
		#region Fields

		public const string XML_ATTRIBUTE_ANIMATION = "Type";
		public const string XML_ATTRIBUTE_BEGINTIME = "BeginTime";
		public const string XML_ATTRIBUTE_DURATION = "Duration";
		public const string XML_ATTRIBUTE_APPLY = "Apply";

		#endregion

		#region Properties

		public ChartEffectAnimation Animation { get; private set; }
		public DiagramElement Element { get; private set; }
		public Double BeginTime { get; private set; }
		public Double Duration { get; private set; }
		public ChartEffectSeriesAnimationApply? Apply { get; set; }
		public SerieElement SerieElement { get; set; }
		
		#endregion

		public XmlContent(ChartEffectAnimation animation, DiagramElement element, Double beginTime, Double duration, ChartEffectSeriesAnimationApply? apply, SerieElement serieElement)
		{
			Animation = animation;
			Element = element;
			BeginTime = beginTime;
			Duration = duration;
			Apply = apply;
			SerieElement = serieElement;
		}
	}
}
