// Stand-in for the chart library that the editor is used with: the enums that the editor reads.
namespace Dorlalix.P5.Silverlight.Controls
{
	/// <summary>
	/// Эффект анимации. AnimationsHelper группирует эффекты по их именам.
	/// </summary>
	public enum ChartEffectAnimation
	{
		None,
		Appearance,
		GrowingTop,
		GrowingBottom,
		GrowingLeft,
		GrowingRight,
		MovingTop,
		MovingBottom,
		MovingLeft,
		MovingRight,
		TurnsClock,
		TurnsAntiClock,
		ShowLeft,
		ShowRight,
		RadarDiscreteAppearance,
		RadarImpingeAppearance
	}

	/// <summary>
	/// Способ применения анимации к сериям.
	/// </summary>
	public enum ChartEffectSeriesAnimationApply
	{
		All,
		EachOne
	}

	/// <summary>
	/// Тип диаграммы.
	/// </summary>
	public enum ChartType
	{
		Bars,
		Multiple,
		Polar,
		Gauge
	}

	/// <summary>
	/// Тип серии.
	/// </summary>
	public enum SeriesChartType
	{
		Bar,
		Radar
	}

	/// <summary>
	/// Корневые элементы XML настроек анимации. Каждое записываемое имя (XmlAnimationsConstructor)
	/// имеет псевдонимы, под которыми его читают Editor.ParseSettings и AnimationsHelper.GetDiagramElement.
	/// </summary>
	public enum SettingsElements
	{
		Series,
		Animations = Series,
		Labels,
		LabelAnimations = Labels,
		AxisValue = Labels,
		Legend,
		LegendAnimations = Legend,
		Axises,
		AxisesAnimations = Axises,
		Axis = Axises,
		AxisHeaders,
		AxisHeaderAnimations = AxisHeaders,
		HeaderAxis = AxisHeaders,
		AxisCaptions,
		AxisCaptionAnimations = AxisCaptions,
		AxisCaption = AxisCaptions,
		DiagramCaption,
		DiagramCaptionAnimations = DiagramCaption,
		Title = DiagramCaption,
		DiagramLabels,
		SeriesLabelAnimations = DiagramLabels,
		DataLabels = DiagramLabels,
		PlotArea,
		PlotAreaAnimations = PlotArea
	}
}

namespace Dorlalix.P5.Silverlight.Controls.BusinessObjects
{
	/// <summary>
	/// Тип оси. SecondaryValue и ValueExtent - имена, под которыми ось записана в XML диаграммы.
	/// </summary>
	public enum AxisTypes
	{
		Primary,
		Category,
		Value,
		Secondary,
		Value2,
		SecondaryValue = Secondary,
		ValueExtent = Value2
	}
}
