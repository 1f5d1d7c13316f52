/*
 * Provides a WPF editor control for building a timeline of chart animations. Setting chart XAML
 * runs LoadData, which cuts out the XML embedded between a CDATA comment marker pair. From that
 * XML it derives the animatable chart parts, shows or collapses the matching tree nodes and lists
 * the series. Settings XML from ResultSettings is parsed into timeline rows through
 * AddTimeLineItem and AddTimeLineSerieItem and played on diagramControl, while GetXml turns the
 * current rows back into settings XML. The Parse methods read m_AvailableElements and the series
 * tree nodes that LoadData fills, so chart XAML has to be loaded before settings. After each
 * playback the chart holder is swapped for a freshly loaded one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Dorlalix.P5.Silverlight.ChartAnimationEditor;
using Dorlalix.P5.Silverlight.ChartAnimationEditor.Animations;
using System.Xml.Linq;
using Dorlalix.P5.Silverlight.ChartAnimationEditor.DragDrop;
using System.Windows.Media;
using Dorlalix.P5.Silverlight.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using Dorlalix.P5.Silverlight.Controls.ChartAnimationEditor;
using Dorlalix.P5.Silverlight.ChartAnimationEditor.Xml;
using Dorlalix.P5.Wpf.Extensions;

namespace Dorlalix.P5.Wpf.Controls.ChartAnimationEditor
{
	/// <summary>
	/// Редактор анимций 
	/// </summary>
	public partial class Editor : UserControl
	{
		#region Static Fileds

		/// <summary>
		/// Идентификатор элемента Series
		/// </summary>
		private const string XML_ELEMENT_SERIES = "series";

		/// <summary>
		/// Идентификатор элемента Points
		/// </summary>
		private const string XML_ELEMENT_SERIES_POINTS = "points";

		/// <summary>
		/// Идентификатор элемента Point
		/// </summary>
		private const string XML_ELEMENT_SERIES_POINT = "point";

		/// <summary>
		/// Идентификатор элемента Label
		/// </summary>
		private const string XML_ELEMENT_SERIES_LABEL = "label";
  
		/// <summary>
		/// Идентификатор элемента Axes
		/// </summary>
		private const string XML_ELEMENT_AXISES = "axes";

		/// <summary>
		/// Идентификатор атрибута Type
		/// </summary>
		private const string XML_ATTIBUTE_AXIS_TYPE = "type";

		/// <summary>
		/// Идентификатор метки
		/// </summary>
		private const string XML_ELEMENT_AXIS_TICKS = "ticks";

		/// <summary>
		/// Идентификатор линии шкалы (оси диаграммы)
		/// </summary>
		private const string XML_ELEMENT_AXIS_VALUES = "values";

		/// <summary>
		/// Идентификатор линии шкалы (оси диаграммы)
		/// </summary>
		private const string XML_ELEMENT_AXIS_VALUE = "value";

		/// <summary>
		/// Идентификатор текста
		/// </summary>
		private const string XML_ELEMENT_AXIS_CAPTION = "caption";

		/// <summary>
		/// Идентификатор элемента Legend
		/// </summary>
		private const string XML_ELEMENT_LEGEND = "legend";

		/// <summary>
		/// Идентификатор элемента Caption
		/// </summary>
		private const string XML_ELEMENT_CAPTION = "caption";

		/// <summary>
		/// Идентификатор элемента PlotArea
		/// </summary>
		private const string XML_ELEMENT_PLOTAREA = "grapharea";

		#endregion

		#region Dependency Properties

		/// <summary>
		/// Параметр, отвечающий за XAML-описание диаграмы
		/// </summary>
		public static DependencyProperty ExportXamlProperty =
			DependencyProperty.Register("ExportXaml", typeof(string), typeof(Editor),
			new PropertyMetadata(string.Empty, OnPropertyChanged));

		/// <summary>
		/// Параметр, отвечающий за XAML-описание анимации
		/// </summary>
		public static DependencyProperty ResultSettingsProperty =
			DependencyProperty.Register("ResultSettings", typeof(string), typeof(Editor), 
			new PropertyMetadata(string.Empty, OnPropertyChanged));
		/// <summary>
		/// Региональные параметры локализации
		/// </summary>
		public static DependencyProperty ClientCultureProperty =
			DependencyProperty.Register("ClientCulture", typeof(string), typeof(Editor),
			new PropertyMetadata("ru-RU", OnPropertyChanged));

		/// <summary>
		/// After a timeline change in this editor, later ResultSettings values coming through the
		/// dependency property are ignored.
		/// </summary>
		private bool m_StartAnimation = true;
		#endregion

		#region Fields

		/// <summary>
		/// Folder inside the component resources that holds the Play and Stop images. Initialize
		/// joins it with the namespace string and an icon name, e.g. "Stop" gives /&lt;Editor
		/// namespace&gt;;component/Resources/Icons/Stop.png.
		/// </summary>
		private const string ICONS_PATH = @"/Resources/Icons/";

		/// <summary>
		/// Backing delegate for DiagramSizeChanged. The SizeChanged lambda in Initialize invokes it
		/// after a null check.
		/// </summary>
		private SizeChangedEventHandler _diagramsizechangedeventhandler; //событие изменения размеров диаграммы
		/// <summary>
		/// Backing delegate for TimeLineChanged. It is raised on each edit reported by
		/// lbDragDropManager and once at the end of a ParseSettings run that had a non-empty
		/// string.
		/// </summary>
		private TimeLineChangedHandler _timelinechangedhandler;			 //событие изменения таймлайна
		/// <summary>
		/// Last string passed to LoadData. ExportXaml returns it, and
		/// diagramControl_AnimationComplete reloads a new chart holder from it after playback.
		/// </summary>
		private string m_LoadedXAML;									 //загруженная в редактор диаграмма

		/// <summary>
		/// Created in Initialize on the scroller element and handed to lbDragDropManager, which
		/// uses it while items are dragged.
		/// </summary>
		private ScrollManager m_ScrollManager;

		/// <summary>
		/// Lets chart parts be dragged from diagramTreeView onto timeLineContainer, with drag
		/// visuals drawn in treeViewAdornerDecorator.
		/// </summary>
		private Dorlalix.P5.Wpf.Controls.ChartAnimationEditor.DragDrop.TreeViewDragDropManager<TreeViewItem> tvDragDropManager;
		/// <summary>
		/// Every timeline row passes through this manager, whether dropped by the user or built
		/// from settings. Its ItemAdded, ItemRemoved and TimeLineChanged events drive the grid
		/// height, the play button and the outward TimeLineChanged event.
		/// </summary>
		private Dorlalix.P5.Wpf.Controls.ChartAnimationEditor.DragDrop.ListBoxDragDropManager<ListBoxItem> lbDragDropManager;

		private string m_LoadedSettings;								 //загруженные настройки диаграммы
		private bool m_IsSettingsParsing;								 //флаг, параметров анимации

		/// <summary>
		/// Chart parts that can be animated, filled by LoadData. It stays null until LoadData runs.
		/// The Parse methods drop any group whose target is not listed, and
		/// ApplyTreeNodesVisibility collapses tree nodes whose element is not listed.
		/// </summary>
		private List<DiagramElement> m_AvailableElements;				 //список доступных для анимирования элементов 
		#endregion

		#region Public Events
		/// <summary>
		/// Событие получения размеров диаграммы
		/// </summary>
		public event SizeChangedEventHandler DiagramSizeChanged
		{
			// The explicit accessors keep handlers in a private field so the lambdas in Initialize
			// can test it for null and invoke it directly.
			add { _diagramsizechangedeventhandler += value; }
			remove { _diagramsizechangedeventhandler -= value; }
		}

		/// <summary>
		/// Событие изменения таймлайна
		/// </summary>
		public event TimeLineChangedHandler TimeLineChanged
		{
			add { _timelinechangedhandler += value; }
			remove { _timelinechangedhandler -= value; }
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Флаг, равный true, если идет анимация
		/// </summary>
		public bool IsAnimating { get { return diagramControl.IsAnimating; } }

		/// <summary>
		/// XAML-описание для анимации
		/// </summary>
		public string ExportXaml
		{
			get
			{
				// The CLR wrapper reads m_LoadedXAML, not the dependency property. A bound value
				// reaches LoadData through OnPropertyChanged instead.
				return m_LoadedXAML;
			}
			set
			{
				// Each non-null set reloads the chart and replaces the series in the tree.
				if (value != null)
					this.LoadData(value);
			}
		}

		/// <summary>
		/// Результат анимирования в виде XAML-описания
		/// </summary>
		public string ResultSettings
		{
			get
			{
				// Each read serializes the current timeline rows afresh. The result is an empty
				// string while ParseSettings is running.
				return GetXml();
			}
			set
			{
				// Null or empty values are ignored, so the timeline keeps its rows. Any other
				// value is parsed into new rows that are added next to those already present.
				if (!String.IsNullOrEmpty(value))
				{
					m_LoadedSettings = value;
					ParseSettings(value);
					//анимируем только загруженную диагамму, а НЕ редактируемую
					diagramControl.LoadAnimation(value);
					diagramControl.StartAnimation();
					// The button switches to Stop only if StartAnimation really started. It
					// returns to Play in diagramControl_AnimationComplete or btnStop_Click.
					if (diagramControl.IsAnimating) btnPlayStop.State = PlayStopState.Stop;
				}
			}
		}
		/// <summary>
		/// Код региональных параметров локализации
		/// </summary>
		public string ClientCulture
		{
			// This is a real dependency property wrapper. Changing it reaches ApplyResourceHeaders
			// through OnPropertyChanged and relabels the tree, the play button and the tooltips.
			get { return (string)GetValue(ClientCultureProperty); }
			set { SetValue(ClientCultureProperty, value); }
		}

		#endregion

		#region Constructors
		//============================================================
		public Editor()
		{
			// InitializeComponent has to run first, because Initialize reads the named elements
			// that it creates.
			this.InitializeComponent();
			this.Initialize();
	  }
		//*************************************************************
		private void Initialize()
		{
			AnimationsHelper.EditorType = typeof(Editor);

			//настройка свойств
			Clipping.SetToBounds(diagramControlBorder, true);

			/*
			* Подключаем адорнер для перетаскивания байта из дерева в таймлайн
			*/
			tvDragDropManager = new Dorlalix.P5.Wpf.Controls.ChartAnimationEditor.DragDrop.TreeViewDragDropManager<TreeViewItem>(this.diagramTreeView)
			{ AdornerDecorator = this.treeViewAdornerDecorator, TimeLineContainer = timeLineContainer };

			/*
			* Подключаем адорнер для перетаскивания блоков внутри таймлайна
			*/
			lbDragDropManager = new Dorlalix.P5.Wpf.Controls.ChartAnimationEditor.DragDrop.ListBoxDragDropManager<ListBoxItem>(this.timeLineContainer)
			{ AdornerDecorator = this.timeLineAdornerDecorator };
			// Row additions and removals resize TimeLineGrid and enable the play button only while
			// at least one row exists.
			lbDragDropManager.ItemAdded += TimeLineDragDropTarget_ItemAdded;
			lbDragDropManager.ItemRemoved += TimeLineDragDropTarget_ItemRemoved;
			lbDragDropManager.AdornedElement = MainGridLayout;
			lbDragDropManager.ButtonsContainer = buttonsContainer;
			lbDragDropManager.ParentLayoutElement = wpfVisualBorder;
			// The flag is cleared before the outward event is raised. If a host writes
			// ResultSettings back from inside its TimeLineChanged handler, OnPropertyChanged
			// already ignores that value and does not append parsed rows to the ones being edited.
			lbDragDropManager.TimeLineChanged += () =>
			{
				if (m_StartAnimation) m_StartAnimation = false;
				if (_timelinechangedhandler != null) _timelinechangedhandler();
			};

			// Forwards the border's own sender and arguments, so listeners get the size of the
			// chart area rather than the whole control.
			diagramControlBorder.SizeChanged += (object o, SizeChangedEventArgs e) =>
			{
				if (_diagramsizechangedeventhandler != null) _diagramsizechangedeventhandler(o, e);
			};
			// This handler is for the first chart holder only. diagramControl_AnimationComplete
			// attaches the same handler to each replacement holder.
			diagramControl.AnimationComplete += new EventHandler(diagramControl_AnimationComplete);

			// typeof(Editor).Namespace fills the assembly part of the component URI, so the icons
			// resolve only if the assembly name equals that namespace.
			btnPlayStop.StopSource = new Uri(String.Format("/{0};component{1}{2}.png", typeof(Editor).Namespace, ICONS_PATH, "Stop"), UriKind.Relative);
			btnPlayStop.PlaySource = new Uri(String.Format("/{0};component{1}{2}.png", typeof(Editor).Namespace, ICONS_PATH, "Play"), UriKind.Relative);

			// Each effect button gets an image chosen by its Name and an empty ContentControl as
			// tooltip. ApplyResourceHeaders later casts that tooltip back to ContentControl to set
			// its text, so the two places must stay in step.
			foreach (ToggleButton button in
							this.buttonsContainer.Children.Cast<FrameworkElement>().Where(x => x is ToggleButton))
			{
				button.Content = new Image() { Source = AnimationsHelper.GetImage(button.Name) };
				ToolTipService.SetToolTip(button, new ContentControl());
			}
			// The apply-mode buttons get the same image and tooltip setup as the effect buttons.
			foreach (ToggleButton button in
					this.applySeries.Children.Cast<FrameworkElement>().Where(x => x is ToggleButton))
			{
				button.Content = new Image() { Source = AnimationsHelper.GetImage(button.Name) };
				ToolTipService.SetToolTip(button, new ContentControl());
			}
			// The same ScrollManager instance is passed to lbDragDropManager, so drag scrolling
			// and the visible scroller stay in step.
			m_ScrollManager = new ScrollManager(scroller);
			m_ScrollManager.Scroller = scroller;
			lbDragDropManager.ScrollManager = m_ScrollManager;
		}
		#endregion

		private void ParseSettings(string settings)
		{
			// The culture is applied before parsing, so resource strings fetched during parsing,
			// such as the "Series" title used for "*", use ClientCulture.
			Dorlalix.P5.Silverlight.Controls.ChartAnimationEditor.Resources.Manager.ApplyCulture(
				(string)GetValue(ClientCultureProperty));

			// The flag makes GetXml return an empty string while items are being added, so
			// handlers reacting to each added item do not serialize a half-built timeline. It is
			// cleared however parsing ends, so a malformed Int32 or Double, or a missing attribute,
			// leaves the items added so far for GetXml.
			m_IsSettingsParsing = true;
			try
			{
				if (String.IsNullOrEmpty(settings)) return;
				// Malformed XML throws XmlException. Nothing here or in the ResultSettings setter
				// catches it, so it reaches whoever set the property.
				var doc = XDocument.Parse(settings);

				SettingsElements element;
				foreach (var el in doc.Root.Elements())
				{
					try
					{
						// Root child names are matched to SettingsElements case-insensitively. For
						// example, <labelanimations> maps to LabelAnimations, while a name that is
						// not a member throws ArgumentException and that child is skipped.
						element = (SettingsElements)Enum.Parse(typeof(SettingsElements), el.Name.LocalName, true);
					}
					catch (ArgumentException)
					{
						continue;
					}
					switch (element)
					{
						case SettingsElements.Animations:
							ParseSeriesAnimations(el);
							break;
						case SettingsElements.LabelAnimations:
							ParseLabelAnimations(el);
							break;
						case SettingsElements.LegendAnimations:
							ParseLegendAnimations(el);
							break;
						case SettingsElements.AxisesAnimations:
							ParseAxisAnimations(el);
							break;
						case SettingsElements.AxisHeaderAnimations:
							ParseAxisHeadersAnimations(el);
							break;
						case SettingsElements.AxisCaptionAnimations:
							ParseAxisCaptionAnimations(el);
							break;
						case SettingsElements.DiagramCaptionAnimations:
							ParseDiagramCaptionAnimations(el);
							break;
						case SettingsElements.SeriesLabelAnimations:
							ParseSerieLabelAnimations(el);
							break;
						case SettingsElements.PlotAreaAnimations:
							ParsePlotAreaAnimations(el);
							break;
					}
				}
			}
			finally
			{
				m_IsSettingsParsing = false;
			}
			// Raised once for the whole batch, after the parsing flag is down, so listeners
			// calling GetXml see every parsed row.
			if (_timelinechangedhandler != null) _timelinechangedhandler();
		}

		private void ParseSeriesAnimations(XElement seriesElement)
		{
			// Each <Animations For="..."> group holds effect elements carrying Type, BeginTime and
			// Duration attributes. Apply is read from the group, not from the effect.
			foreach (var animation in seriesElement.Elements("Animations"))
			{
				string serieIndex = animation.Attribute("For").Value;
				int index = -1;
				// "*" stands for all series at once and maps to index -1, which
				// AddTimeLineSerieItem turns into a Series item instead of a Serie item.
				if (serieIndex != "*")
					index = Int32.Parse(serieIndex);
				SerieElement serieElement = null;
				if (index != -1)
					serieElement = this.Series.Items.Cast<TreeViewItem>().Where(x => x.Tag != null).Select(y => (SerieElement)y.Tag).FirstOrDefault(z => z.Index == index);
				else
					serieElement = new SerieElement()
					{
						Index = index,
						Title = Dorlalix.P5.Silverlight.Controls.ChartAnimationEditor.Resources.Manager.GetString("Series")
					};
				if (serieElement != null)
				{

					foreach (var item in animation.Elements())
					{
						ChartEffectSeriesAnimationApply? apply = null;
						if (animation.Attribute("Apply") != null)
							apply = (ChartEffectSeriesAnimationApply)Enum.Parse(typeof(ChartEffectSeriesAnimationApply), animation.Attribute("Apply").Value, true);
						try
						{
							ChartEffectAnimation effect;
							// An unknown Type throws ArgumentException, which the catch below
							// swallows, so only that one effect is dropped.
							effect = (ChartEffectAnimation)Enum.Parse(typeof(ChartEffectAnimation), item.Attribute("Type").Value, true);
							ChartEffectAnimation tempEffect;
							//проверка на анимации для пирамид и воронок
							tempEffect = effect;
							// Radar effects keep their icon on Polar charts unless the series has
							// a known type other than Radar. They keep it on Gauge charts too, and
							// on every other chart type they are shown as None. For example,
							// RadarDiscreteAppearance on a Polar chart with a series of another
							// known type becomes None, but on a Radar series it is kept.
							if (diagramControl.ChartType == ChartType.Polar)
							{
								if (effect == ChartEffectAnimation.RadarDiscreteAppearance ||
									effect == ChartEffectAnimation.RadarImpingeAppearance)
								{
									if (serieElement.SerieType != null && serieElement.SerieType.Value != SeriesChartType.Radar)
									{
										tempEffect = ChartEffectAnimation.None;
									}
								}
							}
							else if (diagramControl.ChartType != ChartType.Polar &&
									diagramControl.ChartType != ChartType.Gauge)
							{
								if (effect == ChartEffectAnimation.RadarDiscreteAppearance ||
									effect == ChartEffectAnimation.RadarImpingeAppearance)
								{
									tempEffect = ChartEffectAnimation.None;
								}
							}
							// Availability is checked against DiagramElement.Serie even for the
							// "*" group, whose row is later created as DiagramElement.Series.
							if (!AnimationsHelper.IsAvailableAnimation(DiagramElement.Serie, effect))
							{
								tempEffect = ChartEffectAnimation.None;
							}
								// The original Type string is passed on, so the row keeps its real
								// Animation. tempEffect only chooses the icon through
								// AnimationImageName, which means a downgrade to None still
								// serializes the original effect in GetXml.
								AddTimeLineSerieItem(serieElement, item.Attribute("Type").Value, tempEffect, item.Attribute("BeginTime").Value,
								item.Attribute("Duration").Value, apply);
						}
						catch (ArgumentException)
						{
						}
					}
				}
			}
		}

		private void ParseLabelAnimations(XElement labelElement)
		{
			foreach (var animation in labelElement.Elements("Animations"))
			{
				// The For value is mapped to a specific element, such as one axis's labels. If the
				// result is Unknown or not available in the loaded chart, the whole group is
				// dropped.
				DiagramElement element = AnimationsHelper.GetDiagramElement(SettingsElements.LabelAnimations, animation.Attribute("For").Value);
				if (element != DiagramElement.Unknown && m_AvailableElements.Contains(element))
				{
					foreach (var item in animation.Elements())
					{
						ChartEffectAnimation effect;
						// Unlike the series parser there is no try here. An unknown Type throws
						// ArgumentException out of ParseSettings, leaving only the rows added
						// before it.
						effect = (ChartEffectAnimation)Enum.Parse(typeof(ChartEffectAnimation), item.Attribute("Type").Value, true);
						ChartEffectAnimation tempEffect;
						tempEffect = effect;
						if (!AnimationsHelper.IsAvailableAnimation(element, effect))
						{
							tempEffect = ChartEffectAnimation.None;
						}
						AddTimeLineItem(element, item.Attribute("Type").Value, tempEffect,
							item.Attribute("BeginTime").Value, item.Attribute("Duration").Value, null);
					}
				}
			}
		}

		private void ParseLegendAnimations(XElement legendElement)
		{
			foreach (var animation in legendElement.Elements("Animations"))
			{
				// The legend has a single target, so For is ignored and null is passed.
				DiagramElement element = AnimationsHelper.GetDiagramElement(SettingsElements.LegendAnimations, null);
				if (element != DiagramElement.Unknown && m_AvailableElements.Contains(element))
				{
					foreach (var item in animation.Elements())
					{
						ChartEffectAnimation effect;
						effect = (ChartEffectAnimation)Enum.Parse(typeof(ChartEffectAnimation), item.Attribute("Type").Value, true);
						ChartEffectAnimation tempEffect;
						tempEffect = effect;
						if (!AnimationsHelper.IsAvailableAnimation(element, effect))
						{
							tempEffect = ChartEffectAnimation.None;
						}
						AddTimeLineItem(element, item.Attribute("Type").Value, tempEffect,
						item.Attribute("BeginTime").Value, item.Attribute("Duration").Value, null);
					}
				}
			}
		}

		private void ParseAxisAnimations(XElement axisesElement)
		{
			foreach (var animation in axisesElement.Elements("Animations"))
			{
				DiagramElement element = AnimationsHelper.GetDiagramElement(SettingsElements.AxisesAnimations, animation.Attribute("For").Value);
				if (element != DiagramElement.Unknown && m_AvailableElements.Contains(element))
				{
					foreach (var item in animation.Elements())
					{
						ChartEffectAnimation effect;
						effect = (ChartEffectAnimation)Enum.Parse(typeof(ChartEffectAnimation), item.Attribute("Type").Value, true);
						ChartEffectAnimation tempEffect;
						tempEffect = effect;
						if (!AnimationsHelper.IsAvailableAnimation(element, effect))
						{
							tempEffect = ChartEffectAnimation.None;
						}
						AddTimeLineItem(element, item.Attribute("Type").Value, tempEffect,
						item.Attribute("BeginTime").Value, item.Attribute("Duration").Value, null);
					}
				}
			}
		}

		private void ParseAxisHeadersAnimations(XElement axisHeadersElement)
		{
			foreach (var animation in axisHeadersElement.Elements("Animations"))
			{
				DiagramElement element = AnimationsHelper.GetDiagramElement(SettingsElements.AxisHeaderAnimations, animation.Attribute("For").Value);
				if (element != DiagramElement.Unknown && m_AvailableElements.Contains(element))
				{
					foreach (var item in animation.Elements())
					{
						ChartEffectAnimation effect;
						effect = (ChartEffectAnimation)Enum.Parse(typeof(ChartEffectAnimation), item.Attribute("Type").Value, true);
						ChartEffectAnimation tempEffect;
						tempEffect = effect;
						if (!AnimationsHelper.IsAvailableAnimation(element, effect))
						{
							tempEffect = ChartEffectAnimation.None;
						}
						AddTimeLineItem(element, item.Attribute("Type").Value, tempEffect,
						item.Attribute("BeginTime").Value, item.Attribute("Duration").Value, null);
					}
				}
			}
		}

		private void ParseAxisCaptionAnimations(XElement axisCaptionsElement)
		{
			foreach (var animation in axisCaptionsElement.Elements("Animations"))
			{
				DiagramElement element = AnimationsHelper.GetDiagramElement(SettingsElements.AxisCaptionAnimations, animation.Attribute("For").Value);
				if (element != DiagramElement.Unknown && m_AvailableElements.Contains(element))
				{
					foreach (var item in animation.Elements())
					{
						ChartEffectAnimation effect;
						effect = (ChartEffectAnimation)Enum.Parse(typeof(ChartEffectAnimation), item.Attribute("Type").Value, true);
						ChartEffectAnimation tempEffect;
						tempEffect = effect;
						if (!AnimationsHelper.IsAvailableAnimation(element, effect))
						{
							tempEffect = ChartEffectAnimation.None;
						}
						AddTimeLineItem(element, item.Attribute("Type").Value, tempEffect,
						item.Attribute("BeginTime").Value, item.Attribute("Duration").Value, null);
					}
				}
			}
		}

		private void ParseDiagramCaptionAnimations(XElement diagramCaptionElement)
		{
			foreach (var animation in diagramCaptionElement.Elements("Animations"))
			{
				// The chart caption has one target, so For is not read.
				DiagramElement element = AnimationsHelper.GetDiagramElement(SettingsElements.DiagramCaptionAnimations, null);
				if (element != DiagramElement.Unknown && m_AvailableElements.Contains(element))
				{
					foreach (var item in animation.Elements())
					{
						ChartEffectAnimation effect;
						effect = (ChartEffectAnimation)Enum.Parse(typeof(ChartEffectAnimation), item.Attribute("Type").Value, true);
						ChartEffectAnimation tempEffect;
						tempEffect = effect;
						if (!AnimationsHelper.IsAvailableAnimation(element, effect))
						{
							tempEffect = ChartEffectAnimation.None;
						}
						AddTimeLineItem(element, item.Attribute("Type").Value, tempEffect,
						item.Attribute("BeginTime").Value, item.Attribute("Duration").Value, null);
					}
				}
			}
		}

		private void ParseSerieLabelAnimations(XElement serieLabelsElement)
		{
			foreach (var animation in serieLabelsElement.Elements("Animations"))
			{
				// Series labels are animated as one element for all series, so For is not read.
				DiagramElement element = AnimationsHelper.GetDiagramElement(SettingsElements.SeriesLabelAnimations, null);
				if (element != DiagramElement.Unknown && m_AvailableElements.Contains(element))
				{
					foreach (var item in animation.Elements())
					{
						ChartEffectAnimation effect;
						effect = (ChartEffectAnimation)Enum.Parse(typeof(ChartEffectAnimation), item.Attribute("Type").Value, true);
						ChartEffectAnimation tempEffect;
						tempEffect = effect;
						if (!AnimationsHelper.IsAvailableAnimation(element, effect))
						{
							tempEffect = ChartEffectAnimation.None;
						}
						AddTimeLineItem(element, item.Attribute("Type").Value, tempEffect,
							item.Attribute("BeginTime").Value, item.Attribute("Duration").Value, null);
					}
				}
			}
		}

		private void ParsePlotAreaAnimations(XElement plotAreaElement)
		{
			// Only the first Animations child is read here, whereas the other parsers loop over
			// every group.
			var animations = plotAreaElement.Element("Animations");
			if (animations != null)
			{
				DiagramElement element = AnimationsHelper.GetDiagramElement(SettingsElements.PlotAreaAnimations, null);
				if (element != DiagramElement.Unknown && m_AvailableElements.Contains(element))
				{
					foreach (var item in animations.Elements())
					{
						ChartEffectAnimation effect;
						effect = (ChartEffectAnimation)Enum.Parse(typeof(ChartEffectAnimation), item.Attribute("Type").Value, true);
						ChartEffectAnimation tempEffect;
						tempEffect = effect;
						if (!AnimationsHelper.IsAvailableAnimation(element, effect))
						{
							tempEffect = ChartEffectAnimation.None;
						}
						AddTimeLineItem(element, item.Attribute("Type").Value, tempEffect,
						item.Attribute("BeginTime").Value, item.Attribute("Duration").Value, null);
					}
				}
			}
		}

		/// <summary>
		/// Добавление элемента в таймлайн
		/// </summary>
		private void AddTimeLineItem(DiagramElement element, string type, ChartEffectAnimation animationImage,
			string begin, string duration, SerieElement serieElement)
		{
			// Double.Parse uses the current culture, so BeginTime and Duration must use its
			// decimal separator. Duration sets the row width and BeginTime its left offset, both
			// through TimeConverter.GetPixels.
			var width = TimeConverter.GetPixels(Double.Parse(duration));
			var startPosition = TimeConverter.GetPixels(Double.Parse(begin));
			// The row caption is the resource string keyed by the element name, e.g.
			// GetString("Legend") for DiagramElement.Legend.
			var timeLineItem = new TimeLineItem(Silverlight.Controls.ChartAnimationEditor.Resources.Manager.GetString(element.ToString()),
				timeLineContainer.ActualWidth, width, element);
			timeLineItem.Animation = (ChartEffectAnimation)Enum.Parse(typeof(ChartEffectAnimation), type, true);
			timeLineItem.AnimationImageName = animationImage;
			timeLineItem.List = timeLineContainer;
			timeLineItem.Serie = serieElement;
			// Item events are wired before the row is added, and the left offset is set only after
			// AddItemToTimeLine has placed it in the list.
			this.lbDragDropManager.InitializeItemEvents(timeLineItem, element);
			this.lbDragDropManager.AddItemToTimeLine(timeLineItem);
			timeLineItem.SetLeft(startPosition);
		}

		private void AddTimeLineSerieItem(SerieElement element, string type, ChartEffectAnimation animationImage,
			string begin, string duration, ChartEffectSeriesAnimationApply? apply)
		{
			var width = TimeConverter.GetPixels(Double.Parse(duration));
			var startPosition = TimeConverter.GetPixels(Double.Parse(begin));
			var timeLineItem = new TimeLineItem(element.Title,
										timeLineContainer.ActualWidth, width,
										element.Index == -1 ? DiagramElement.Series : DiagramElement.Serie);
			timeLineItem.Animation = (ChartEffectAnimation)Enum.Parse(typeof(ChartEffectAnimation), type, true);
			timeLineItem.AnimationImageName = animationImage;
			timeLineItem.List = timeLineContainer;
			timeLineItem.Serie = element;
			timeLineItem.Apply = apply;
			// Series rows are wired with InitializeSerieItemEvents instead of the element variant
			// used by AddTimeLineItem.
			lbDragDropManager.InitializeSerieItemEvents(timeLineItem);
			this.lbDragDropManager.AddItemToTimeLine(timeLineItem);
			timeLineItem.SetLeft(startPosition);
		}

		/// <summary>
		/// Загрузка XAML-описания и получении списка анимаций
		/// </summary>
		/// <param name="diagramXaml"></param>
		public void LoadData(string diagramXaml)
		{
			// Stored before anything else, so ExportXaml and the replay after playback use the
			// chart just loaded.
			this.m_LoadedXAML = diagramXaml;
			diagramControl.LoadXaml(diagramXaml);
			// If the CDATA markers are missing, workXml is empty. There are then no available
			// elements, so every named tree node is collapsed and no series nodes are added.
			string workXml = GetWorkXml(this.m_LoadedXAML);
			m_AvailableElements = GetAvailableElements(workXml);
			ApplyTreeNodesVisibility(m_AvailableElements, diagramTreeView.Items);
			// Headers are rebuilt after visibility, and before the series nodes are inserted,
			// using ClientCulture.
			ApplyResourceHeaders();
			List<SerieElement> series = GetSeries(workXml);
			// The series nodes of the chart loaded before are taken out, so a reload lists each
			// series once.
			foreach (var item in Series.Items.Cast<TreeViewItem>().Where(x => x.Tag != null).ToList())
				Series.Items.Remove(item);
			foreach (var item in series)
			{
				// Inserting at index 0 in descending index order leaves the series in ascending
				// order above DiagramLabels. Series nodes have no Name, and that is how the tree
				// and the selection handler recognise them.
				Series.Items.Insert(0, new TreeViewItem()
				{
					Header = new TextBlock() { Text = item.Title, Foreground=new SolidColorBrush(Colors.Black) },
					Tag = item,
					Style = (Style)diagramTreeView.Resources["TreeViewEmpty"]
				});
			}
			// The tree is made visible after its nodes are filled, even when nothing in it is
			// available.
			diagramTreeView.Visibility = Visibility.Visible;
		}

		private List<SerieElement> GetSeries(string dgm)
		{
			// Empty XML lists no series.
			if (String.IsNullOrEmpty(dgm)) return new List<SerieElement>();
			var doc = XDocument.Parse(dgm);
			// Descendants finds <serie> elements at any depth, not only under the series element.
			// A missing index attribute throws NullReferenceException, and a serie_type that is
			// not a member throws ArgumentException.
			var seriesList = doc.Root.Descendants("serie")
				.Select(x =>
				{
					var se = new SerieElement();
					se.Index = Int32.Parse(x.Attribute("index").Value);
					se.Title = x.Attribute("title") != null && !String.IsNullOrEmpty(x.Attribute("title").Value) ?
							x.Attribute("title").Value : (Int32.Parse(x.Attribute("index").Value) + 1).ToString();
					se.SerieType = x.Attribute("serie_type") == null ? null :
							(SeriesChartType?)Enum.Parse(typeof(SeriesChartType), x.Attribute("serie_type").Value, true);
					return se;
				}).OrderByDescending(x => x.Index).ToList();
			return seriesList;
		}

		private void ApplyResourceHeaders()
		{
			// The culture is applied before any GetString call, so a ClientCulture change relabels
			// everything in the new language.
			Dorlalix.P5.Silverlight.Controls.ChartAnimationEditor.Resources.Manager.ApplyCulture(
	(string)GetValue(ClientCultureProperty));

			btnPlayStop.PlayText = Dorlalix.P5.Silverlight.Controls.ChartAnimationEditor.Resources.Manager.GetString("btnPlay");
			btnPlayStop.StopText = Dorlalix.P5.Silverlight.Controls.ChartAnimationEditor.Resources.Manager.GetString("btnStop");

			// Only the top two levels of the tree are relabeled, each header looked up by the
			// node's Name.
			foreach (TreeViewItem item in this.diagramTreeView.Items)
			{
				item.Header = new TextBlock() { Text = Dorlalix.P5.Silverlight.Controls.ChartAnimationEditor.Resources.Manager.GetString(item.Name), Foreground=new SolidColorBrush(Colors.Black) };
				foreach (TreeViewItem innerItem in item.Items)
				{
					innerItem.Header = new TextBlock() { Text = Dorlalix.P5.Silverlight.Controls.ChartAnimationEditor.Resources.Manager.GetString(innerItem.Name), Foreground=new SolidColorBrush(Colors.Black) };
				}
			}

			// The tooltip text is looked up by the button's Tag. The cast needs the ContentControl
			// tooltip set in Initialize, and a button without a Tag throws NullReferenceException.
			foreach (ToggleButton button in
							this.buttonsContainer.Children.Cast<FrameworkElement>().Where(x => x is ToggleButton))
			{
				((ContentControl)ToolTipService.GetToolTip(button)).Content = Dorlalix.P5.Silverlight.Controls.ChartAnimationEditor.Resources.Manager.GetString(button.Tag.ToString());
			}
			foreach (ToggleButton button in
					this.applySeries.Children.Cast<FrameworkElement>().Where(x => x is ToggleButton))
			{
				((ContentControl)ToolTipService.GetToolTip(button)).Content = Dorlalix.P5.Silverlight.Controls.ChartAnimationEditor.Resources.Manager.GetString(button.Tag.ToString());
			}
			// Forces a layout pass so the apply buttons are measured right after their tooltips
			// change.
			applySeries.UpdateLayout();
		}

		private void ApplyTreeNodesVisibility(List<DiagramElement> elements, ItemCollection items)
		{
			foreach (TreeViewItem item in items)
			{
				try
				{
					// Name-less nodes are series nodes. The continue leaves their visibility
					// untouched and also skips the recursion below, so their children are not
					// visited.
					if (String.IsNullOrEmpty(item.Name)) continue;
					// A Name that is not a DiagramElement member throws. The catch collapses that
					// node, but its children are still visited by the recursion below.
					DiagramElement currentElement = (DiagramElement)Enum.Parse(typeof(DiagramElement), item.Name, true);
					if (elements.Contains(currentElement))
						item.Visibility = Visibility.Visible;
					else item.Visibility = Visibility.Collapsed;
				}
				catch
				{
					item.Visibility = Visibility.Collapsed;
				}
				if (item.HasItems)
				{
					ApplyTreeNodesVisibility(elements, item.Items);
				}
			}
		}

		private string GetWorkXml(string xml)
		{
			// LastIndexOf makes the last marker pair win. 13 is the length of the opening marker:
			// for "a<!--<![CDATA[<x/>]]>-->", startIndex is 1, endIndex is 18, and Substring(14,
			// 4) yields "<x/>".
			int startIndex = xml.LastIndexOf("<!--<![CDATA[");
			if (startIndex < 0) return String.Empty;
			int endIndex = xml.LastIndexOf("]]>-->");
			if (endIndex < 0) return String.Empty;
			if (endIndex < startIndex) return String.Empty;
			string result = xml.Substring(startIndex + 13, endIndex - startIndex - 13);
			return result;
		}
		/// <summary>
		/// Получение элементов диаграмы, отвечающих за ее анимирование
		/// </summary>
		/// <param name="dgm">XML-описание диаграмы</param>
		private List<DiagramElement> GetAvailableElements(string dgm)
		{
			// With no XML nothing is animatable, not even the diagram itself.
			if (String.IsNullOrEmpty(dgm)) return new List<DiagramElement>();

			// These three are offered for any chart that has embedded XML, whatever it contains.
			var result = new List<DiagramElement> 
							{ 
								DiagramElement.Diagram, 
								DiagramElement.Axes,
								DiagramElement.Series
							};
			//загружаем xml-часть диаграммы
			var doc = XDocument.Parse(dgm);
			//Оси
			var axes = doc.Root.Element(XML_ELEMENT_AXISES);
			if (axes != null)
			{
				Dorlalix.P5.Silverlight.Controls.BusinessObjects.AxisTypes axisType;
				foreach (var axis in axes.Elements())
				{
					// Reset for each axis. If the type attribute is missing or unknown, the parse
					// throws and the catch leaves default(AxisTypes), so the axis is handled by
					// whichever case matches that value, if any.
					axisType = default(Dorlalix.P5.Silverlight.Controls.BusinessObjects.AxisTypes);
					try
					{
						axisType = (Dorlalix.P5.Silverlight.Controls.BusinessObjects.AxisTypes)Enum.Parse(typeof(Dorlalix.P5.Silverlight.Controls.BusinessObjects.AxisTypes), axis.Attribute(XML_ATTIBUTE_AXIS_TYPE).Value, true);
					}
					catch
					{ }
					switch (axisType)
					{
						case Dorlalix.P5.Silverlight.Controls.BusinessObjects.AxisTypes.Category:
							// The axis itself is added only when
							// diagramControl.IsContaineredObjectExists accepts its element. Its
							// ticks, values and caption are checked either way.
							if (diagramControl.IsContaineredObjectExists(axis))
							{
								result.Add(DiagramElement.AxisCategory);
							}
							GetAxisCategoriesAvailableElements(axis, result);
							break;
						case Dorlalix.P5.Silverlight.Controls.BusinessObjects.AxisTypes.Value:
							if (diagramControl.IsContaineredObjectExists(axis))
							{
								result.Add(DiagramElement.AxisValue);
							}
							GetAxisValuesAvailableElements(axis, result);
							break;
						case Dorlalix.P5.Silverlight.Controls.BusinessObjects.AxisTypes.SecondaryValue:
							if (diagramControl.IsContaineredObjectExists(axis))
							{
								result.Add(DiagramElement.AxisSecondary);
							}
							GetSecondaryAxisAvailableElements(axis, result);
							break;
						case Dorlalix.P5.Silverlight.Controls.BusinessObjects.AxisTypes.ValueExtent:
							if (diagramControl.IsContaineredObjectExists(axis))
							{
								result.Add(DiagramElement.AxisValue2);
							}
							GetAxisValues2AvailableElements(axis, result);
							break;
					}
				}
			}

			//Заголовок диаграммы
			if (doc.Root.Element(XML_ELEMENT_CAPTION) != null && diagramControl.IsContaineredObjectExists(doc.Root.Element(XML_ELEMENT_CAPTION)))
			{
				result.Add(DiagramElement.DiagramCaption);
			}
			//Легенда
			if (doc.Root.Element(XML_ELEMENT_LEGEND) != null && diagramControl.IsContaineredObjectExists(doc.Root.Element(XML_ELEMENT_LEGEND)))
			{
				result.Add(DiagramElement.Legend);
			}

			//основные графические элементы
			var series = doc.Root.Element(XML_ELEMENT_SERIES);
			//если есть хотя бы один подписанный график, добавляем метки данных в список
			if (series != null)
			{
				// The first series with a checked label adds DiagramLabels and stops the loop, so
				// the flag is added at most once. A label under <points> is checked before one
				// under <point>.
				foreach (var serie in series.Elements())
				{
					if (serie.Element(XML_ELEMENT_SERIES_POINTS) != null)
					{
						if (serie.Element(XML_ELEMENT_SERIES_POINTS).Element(XML_ELEMENT_SERIES_LABEL) != null &&
							diagramControl.IsContaineredObjectExists(serie.Element(XML_ELEMENT_SERIES_POINTS).
							Element(XML_ELEMENT_SERIES_LABEL)))
						{
							result.Add(DiagramElement.DiagramLabels);
							break;
						}
					}
					if (serie.Element(XML_ELEMENT_SERIES_POINT) != null)
					{
						if (serie.Element(XML_ELEMENT_SERIES_POINT).Element(XML_ELEMENT_SERIES_LABEL) != null &&
							diagramControl.IsContaineredObjectExists(serie.Element(XML_ELEMENT_SERIES_POINT).
							Element(XML_ELEMENT_SERIES_LABEL)))
						{
							result.Add(DiagramElement.DiagramLabels);
							break;
						}
					}
				}
			}
			//Область графиков
			if (doc.Root.Element(XML_ELEMENT_PLOTAREA) != null && diagramControl.IsContaineredObjectExists(doc.Root.Element(XML_ELEMENT_PLOTAREA)))
			{
				result.Add(DiagramElement.PlotArea);
			}

			return result;
		}

		private void GetAxisCategoriesAvailableElements(XElement axis, List<DiagramElement> result)
		{
			//метки
			if (axis.Element(XML_ELEMENT_AXIS_TICKS) != null && diagramControl.IsContaineredObjectExists(axis.Element(XML_ELEMENT_AXIS_TICKS)))
			{
				result.Add(DiagramElement.AxisCategoryLabels);
				if (!result.Contains(DiagramElement.AxisesLabels))
				{
					result.Add(DiagramElement.AxisesLabels);
				}
			}
			//значения
			if (axis.Element(XML_ELEMENT_AXIS_VALUES) != null && diagramControl.IsContaineredObjectExists(axis.Element(XML_ELEMENT_AXIS_VALUES).Element(XML_ELEMENT_AXIS_VALUE)))
			{
				result.Add(DiagramElement.AxisCategoryHeaders);
				if (!result.Contains(DiagramElement.AxisesHeaders))
				{
					result.Add(DiagramElement.AxisesHeaders);
				}
			}
			//подписи
			if (axis.Element(XML_ELEMENT_AXIS_CAPTION) != null && diagramControl.IsContaineredObjectExists(axis.Element(XML_ELEMENT_AXIS_CAPTION)))
			{
				result.Add(DiagramElement.AxisCategoryCaption);
				if (!result.Contains(DiagramElement.AxisCaptions))
				{
					result.Add(DiagramElement.AxisCaptions);
				}
			}
		}

		private void GetAxisValuesAvailableElements(XElement axis, List<DiagramElement> result)
		{
			//метки
			if (axis.Element(XML_ELEMENT_AXIS_TICKS) != null && diagramControl.IsContaineredObjectExists(axis.Element(XML_ELEMENT_AXIS_TICKS)))
			{
				result.Add(DiagramElement.AxisValueLabels);
				if (!result.Contains(DiagramElement.AxisesLabels))
				{
					result.Add(DiagramElement.AxisesLabels);
				}
			}
			//значения
			if (axis.Element(XML_ELEMENT_AXIS_VALUES) != null && diagramControl.IsContaineredObjectExists(axis.Element(XML_ELEMENT_AXIS_VALUES).Element(XML_ELEMENT_AXIS_VALUE)))
			{
				result.Add(DiagramElement.AxisValueHeaders);
				if (!result.Contains(DiagramElement.AxisesHeaders))
				{
					result.Add(DiagramElement.AxisesHeaders);
				}
			}
			//подписи
			if (axis.Element(XML_ELEMENT_AXIS_CAPTION) != null && diagramControl.IsContaineredObjectExists(axis.Element(XML_ELEMENT_AXIS_CAPTION)))
			{
				result.Add(DiagramElement.AxisValueCaption);
				if (!result.Contains(DiagramElement.AxisCaptions))
				{
					result.Add(DiagramElement.AxisCaptions);
				}
			}
		}

		private void GetAxisValues2AvailableElements(XElement axis, List<DiagramElement> result)
		{
			//метки
			if (axis.Element(XML_ELEMENT_AXIS_TICKS) != null && diagramControl.IsContaineredObjectExists(axis.Element(XML_ELEMENT_AXIS_TICKS)))
			{
				result.Add(DiagramElement.AxisValue2Labels);
				if (!result.Contains(DiagramElement.AxisesLabels))
				{
					result.Add(DiagramElement.AxisesLabels);
				}
			}
			//значения
			if (axis.Element(XML_ELEMENT_AXIS_VALUES) != null && diagramControl.IsContaineredObjectExists(axis.Element(XML_ELEMENT_AXIS_VALUES).Element(XML_ELEMENT_AXIS_VALUE)))
			{
				result.Add(DiagramElement.AxisValue2Headers);
				if (!result.Contains(DiagramElement.AxisesHeaders))
				{
					result.Add(DiagramElement.AxisesHeaders);
				}
			}
			//подписи
			if (axis.Element(XML_ELEMENT_AXIS_CAPTION) != null && diagramControl.IsContaineredObjectExists(axis.Element(XML_ELEMENT_AXIS_CAPTION)))
			{
				result.Add(DiagramElement.AxisValue2Caption);
				if (!result.Contains(DiagramElement.AxisCaptions))
				{
					result.Add(DiagramElement.AxisCaptions);
				}
			}
		}

		private void GetSecondaryAxisAvailableElements(XElement axis, List<DiagramElement> result)
		{
			//метки
			if (axis.Element(XML_ELEMENT_AXIS_TICKS) != null && diagramControl.IsContaineredObjectExists(axis.Element(XML_ELEMENT_AXIS_TICKS)))
			{
				result.Add(DiagramElement.AxisSecondaryLabels);
				if (!result.Contains(DiagramElement.AxisesLabels))
				{
					result.Add(DiagramElement.AxisesLabels);
				}
			}
			//значения
			if (axis.Element(XML_ELEMENT_AXIS_VALUES) != null && diagramControl.IsContaineredObjectExists(axis.Element(XML_ELEMENT_AXIS_VALUES).Element(XML_ELEMENT_AXIS_VALUE)))
			{
				result.Add(DiagramElement.AxisSecondaryHeaders);
				if (!result.Contains(DiagramElement.AxisesHeaders))
				{
					result.Add(DiagramElement.AxisesHeaders);
				}
			}
			//подписи
			if (axis.Element(XML_ELEMENT_AXIS_CAPTION) != null && diagramControl.IsContaineredObjectExists(axis.Element(XML_ELEMENT_AXIS_CAPTION)))
			{
				result.Add(DiagramElement.AxisSecondaryCaption);
				if (!result.Contains(DiagramElement.AxisCaptions))
				{
					result.Add(DiagramElement.AxisCaptions);
				}
			}
		}


		public string GetXml()
		{
			// Returns an empty string while ParseSettings is adding rows, so handlers called per
			// row never serialize a half-built timeline.
			if (m_IsSettingsParsing) return string.Empty;
			XmlAnimationsConstructor constructor = new XmlAnimationsConstructor();
			TimeLineItem item;
			// Rows are serialized in list order, and every ListBoxItem is expected to hold a
			// TimeLineItem.
			foreach (ListBoxItem listItem in timeLineContainer.Items)
			{
				item = (TimeLineItem)listItem.Content;
				constructor.Add(item.GetXmlContent());
			}
			return constructor.GetXml();
		}

		/// <summary>
		/// Событие изменения размеров сетки
		/// </summary>
		private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// The timeline is kept 1 pixel narrower than the grid and as tall as it.
			timeLineContainer.Width = e.NewSize.Width - 1;
			timeLineContainer.Height = e.NewSize.Height;
		}

		private void TimeLineDragDropTarget_ItemAdded(object sender, EventArgs e)
		{
			TimeLineGrid.UpdateLayout();
			// Row heights are summed, with 40 used for any row not yet measured, plus a 20-pixel
			// margin. For example, rows of 30, 30 and an unmeasured one give 120. The grid only
			// grows here.
			double height = timeLineContainer.Items.Cast<ListBoxItem>().Sum(x => x.ActualHeight == 0 ? 40 : x.ActualHeight) + 20;
			if (TimeLineGrid.Height < height)
			{
				TimeLineGrid.Height = height;
				TimeLineGrid.MinHeight = height;
			}
			btnPlayStop.IsEnabled = timeLineContainer.Items.Count > 0;
		}

		private void TimeLineDragDropTarget_ItemRemoved(object sender, EventArgs e)
		{
			// Unlike ItemAdded, unmeasured rows count as 0 here. The grid height is the rows'
			// total plus 20, or the viewport height less 30, whichever is larger. For example,
			// rows totalling 100 in a 200-pixel scroller give 170.
			double height = timeLineContainer.Items.Cast<ListBoxItem>().Sum(x => x.ActualHeight) + 20;
			TimeLineGrid.UpdateLayout();
			if (height > scroller.ActualHeight - 30)
			{
				TimeLineGrid.Height = height;
				TimeLineGrid.MinHeight = height;
			}
			else
			{
				TimeLineGrid.Height = scroller.ActualHeight - 30;
				TimeLineGrid.MinHeight = scroller.ActualHeight - 30;
			}
			btnPlayStop.IsEnabled = timeLineContainer.Items.Count > 0;
		}

		private void btnPlay_Click(object sender, EventArgs e)
		{
			// The play button animates the timeline as edited, through GetXml, while the
			// ResultSettings setter plays the string it receives.
			if (!diagramControl.IsAnimating)
			{
				string xml = GetXml();
				diagramControl.LoadAnimation(xml);
				diagramControl.StartAnimation();
				if (diagramControl.IsAnimating) btnPlayStop.State = PlayStopState.Stop;
			}
		}

		private void btnStop_Click(object sender, EventArgs e)
		{
			if (diagramControl.IsAnimating)
			{
				diagramControl.StopAnimation();
				btnPlayStop.State = PlayStopState.Play;
			}
		}

		void diagramControl_AnimationComplete(object sender, EventArgs e)
		{
			// The button is reset first, whatever happens with the holder below.
			btnPlayStop.State = PlayStopState.Play;
			//"Накат" анимации
			//удаляем текущий диаграммконтрол и на его место добавляем вновь загруженный 
			var parent = MainGridLayout.Children.Cast<UIElement>().FirstOrDefault(
				x => Grid.GetColumn(x) == 2 && Grid.GetRow(x) == 0);
			if (parent is Border)
			{
				var border = (Border)parent;
				diagramControl = new ChartHolderControl();
				// The new holder is loaded from m_LoadedXAML and the completion handler is
				// attached again, so the next playback starts from the static chart.
				diagramControl.LoadXaml(m_LoadedXAML);
				diagramControl.AnimationComplete += new EventHandler(diagramControl_AnimationComplete);
				border.Child = diagramControl;
			}
			MainGridLayout.UpdateLayout();
		}

		private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			// NewValue is null when the tree selection is cleared.
			if (e.NewValue == null) return;
			// Clearing the timeline selection first makes ListBox_SelectionChanged see no added
			// item, so its button updates do not override the ones made here.
			timeLineContainer.SelectedIndex = -1;
			var newItem = (TreeViewItem)e.NewValue;
			// Name-less nodes are the series nodes that LoadData inserts, so they map to Serie.
			// Every named node must carry a DiagramElement name.
			DiagramElement element = String.IsNullOrEmpty(newItem.Name) ? DiagramElement.Serie :
				(DiagramElement)Enum.Parse(typeof(DiagramElement), newItem.Name, true);
			AnimationsHelper.UpdateButtonsForTree(buttonsContainer, timeLineContainer, element);
			var sElement = (SerieElement)(newItem).Tag;
			AnimationsHelper.CheckButtonsForShowAnimations(element, diagramControl.ChartType,
				sElement == null ? default(SeriesChartType?) : sElement.SerieType, buttonsContainer);

			var shouldEnable = AnimationsHelper.IsDiagramElement(element);
			// All is used only for its side effects. The lambda returns true each time, so every
			// apply button is visited.
			applySeries.Children.Cast<ToggleButton>().All(x =>
				{
					x.IsChecked = false;
					x.IsEnabled = shouldEnable;
					return true;
				});
			if (element != DiagramElement.Serie)
			{
				// Selecting the first row for this element raises ListBox_SelectionChanged, which
				// sets the buttons again for that row.
				ListBoxItem lItem = timeLineContainer.Items.Cast<ListBoxItem>().FirstOrDefault(x => ((TimeLineItem)x.Content).Element == element);
				if (lItem != null)
				{
					timeLineContainer.SelectedItem = lItem;
					timeLineContainer.ScrollIntoView(lItem);
				}
			}
			else
			{
				// For a single series, the row must also match the Serie index of the node's Tag.
				ListBoxItem lItem = timeLineContainer.Items.Cast<ListBoxItem>().FirstOrDefault(
					x => ((TimeLineItem)x.Content).Element == element &&
						((TimeLineItem)x.Content).Serie.Index == sElement.Index);
				if (lItem != null)
				{
					timeLineContainer.SelectedItem = lItem;
					timeLineContainer.ScrollIntoView(lItem);
				}
			}
		}

		private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.AddedItems.Count > 0)
			{
				this.diagramTreeView.SelectedValuePath = String.Empty;
				TimeLineItem tlItem = (TimeLineItem)((ListBoxItem)e.AddedItems[0]).Content;
				AnimationsHelper.SetActiveButton(buttonsContainer, tlItem.AnimationImageName);
				var isSerie = AnimationsHelper.IsDiagramElement(tlItem.Element);
				applySeries.Children.Cast<ToggleButton>().All(x =>
					{
						x.IsChecked = false;
						x.IsEnabled = isSerie;
						return true;
					});
				if (isSerie)
				{
					// A series-type row without an apply mode is given All here. The mode is
					// stored on the row itself, not just shown.
					if (tlItem.Apply == null) tlItem.Apply = ChartEffectSeriesAnimationApply.All;
					applySeries.Children.Cast<ToggleButton>().All(x =>
						{
							// The button whose Tag text equals the mode name is checked, e.g. Tag
							// "All" for ChartEffectSeriesAnimationApply.All.
							x.IsChecked = x.Tag.ToString() == tlItem.Apply.ToString();
							return true;
						});
				}
				SerieElement element = tlItem.Serie;
				AnimationsHelper.UpdateButtonsForTimeLine(buttonsContainer, timeLineContainer, tlItem.Element);
				AnimationsHelper.CheckButtonsForShowAnimations(tlItem.Element, diagramControl.ChartType,
					element == null ? default(SeriesChartType?) : element.SerieType, buttonsContainer);
			}
		}

		private void TimeLineDragDropTarget_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// The timeline grid follows the drop target's height less 30 pixels.
			TimeLineGrid.Height = e.NewSize.Height - 30;
		}

		private void RadioButton_Checked(object sender, RoutedEventArgs e)
		{
			ToggleButton rb = (ToggleButton)sender;

			//если выбранный таким образом ToggleButton - уже выбран, то
			//не даем сделать его невыбранным - он должен быть выбран хотя бы 1 
			if (rb.IsChecked != null)
			{
				// A click on an already checked button would uncheck it. Re-checking it here keeps
				// one apply mode always selected, while a null IsChecked passes through.
				if (rb.IsChecked.Value == false)
				{
					rb.IsChecked = true;
					return;
				}
			}

			if (timeLineContainer != null && timeLineContainer.SelectedItem != null)
			{
				// The Tag text must name a ChartEffectSeriesAnimationApply member, or Enum.Parse
				// throws.
				ChartEffectSeriesAnimationApply apply = (ChartEffectSeriesAnimationApply)Enum.Parse(typeof(ChartEffectSeriesAnimationApply), rb.Tag.ToString(), true);
				foreach (ToggleButton button in
						this.applySeries.Children.Cast<FrameworkElement>().Where(x => x is ToggleButton))
				{
					if (button != sender) button.IsChecked = false;
				}
				var item = (TimeLineItem)((ListBoxItem)timeLineContainer.SelectedItem).Content;
				// The mode is stored only on the Series row made from "*", even though the buttons
				// may be enabled for other elements.
				if (item.Element == DiagramElement.Series)
				{
					item.Apply = apply;
				}
			}
		}

		private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// The callback is shared by all three properties and routes on e.Property.
			if (d is Editor)
			{
				var editor = (Editor)d;

				if (e.Property == ExportXamlProperty)
				{
					// Goes through the CLR setter, so a null value skips LoadData.
					editor.ExportXaml = (string)e.NewValue;
				}
				else if (e.Property == ResultSettingsProperty)
				{
					// Bound settings are applied only until the first timeline edit.
					if (editor.m_StartAnimation)
						editor.ResultSettings = (string)e.NewValue;
				}
				else if (e.Property == ClientCultureProperty)
				{
					editor.ApplyResourceHeaders();
				}
			}
		}

		private void timeLineContainer_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			//при нажатии кнопки Delete, если выделен элемент, удаляем его 
			if (e.Key == System.Windows.Input.Key.Delete)
			{
				if (timeLineContainer.SelectedItem != null)
				{
					ListBoxItem li = (ListBoxItem)timeLineContainer.SelectedItem;
					TimeLineItem item = (TimeLineItem)li.Content;
					// Removal goes through the row itself rather than timeLineContainer.Items.
					item.RemoveItem();
				}
			}
		}

		private void ToggleButton_Click(object sender, RoutedEventArgs e)
		{
			ToggleButton senderButton = (ToggleButton)sender;
			if (senderButton.IsChecked != null)
			{
				// Like the apply buttons, a click that would uncheck the current effect button
				// re-checks it instead, keeping one effect selected.
				if (senderButton.IsChecked.Value == false)
				{
					senderButton.IsChecked = true;
					return;
				}
			}
			foreach (ToggleButton button in    //сброс выделения кнопок пользователем
					this.buttonsContainer.Children.Cast<FrameworkElement>().Where(x => x is ToggleButton && x != sender))
			{
				button.IsChecked = false;
			}
			if (timeLineContainer != null && timeLineContainer.SelectedIndex != -1)
			{
				ListBoxItem item = (ListBoxItem)timeLineContainer.SelectedItem;
				TimeLineItem tlItem = (TimeLineItem)item.Content;
				// The effect comes from the button's Tag text, and the icon is set to the same
				// effect. Unlike the Parse methods, no downgrade to None happens here.
				tlItem.Animation = (ChartEffectAnimation)Enum.Parse(typeof(ChartEffectAnimation), senderButton.Tag.ToString(), true);
				tlItem.AnimationImageName = tlItem.Animation;
			}
		}
	}
}
