/*
 * Keeps the catalogue of chart effect animations and sets the enabled and checked state of the
 * animation editor's toggle buttons. The static constructor reads the ChartEffectAnimation
 * constants once by reflection and sorts them into groups by substrings of their names, and
 * GetAvailableAnimations combines these groups for each diagram element. The Update methods work
 * in a set order: the play button follows the timeline count, direct toggles follow availability,
 * and the nested panel follows IsDiagramElement. The panel and tree variants then add a pass that
 * disables whole animation families already on the timeline for the element, its parent group or
 * its child elements. A direct toggle is matched by its Tag string equalling an enum member name,
 * while show buttons are found by their Name.
 */
namespace Dorlalix.P5.Silverlight.ChartAnimationEditor.Animations
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Media.Imaging;
	using Dorlalix.P5.Silverlight.ChartAnimationEditor.DragDrop;
	using Dorlalix.P5.Silverlight.Controls;
	using Dorlalix.P5.Silverlight.Controls.ChartAnimationEditor;
	using BusinessObjects = Dorlalix.P5.Silverlight.Controls.BusinessObjects;

	/// <summary>
	/// Класс обеспечивает работу с анимациями.
	/// </summary>
	public static class AnimationsHelper
	{
		/// <summary>
		/// Возвращает или задает тип класса редактора.
		/// </summary>
		public static Type EditorType { get; set; }

		/// <summary>
		/// Значение кода анимации применяемой по умолчанию.
		/// </summary>
		private const ChartEffectAnimation DefaultAnimation = ChartEffectAnimation.Appearance;

		/// <summary>
		/// Список анимаций.
		/// </summary>
		private static List<ChartEffectAnimation> m_ChartEffectAnimationItems;

		/// <summary>
		/// Список анимаций для поворота.
		/// </summary>
		private static List<ChartEffectAnimation> m_ChartEffectAnimationTurns;

		/// <summary>
		/// Список анимаций для перемещения.
		/// </summary>
		private static List<ChartEffectAnimation> m_ChartEffectAnimationMovement;

		/// <summary>
		/// Список анимаций для увеличения.
		/// </summary>
		private static List<ChartEffectAnimation> m_ChartEffectAnimationGrowing;

		/// <summary>
		/// Список анимаций для появления.
		/// </summary>
		private static List<ChartEffectAnimation> m_ChartEffectAnimationShow;

		/// <summary>
		/// Префикс для анимаций разворота.
		/// </summary>
		private const string ANIMATIONS_TURNS = "turn";

		/// <summary>
		/// Префикс для анимаций перемещения.
		/// </summary>
		private const string ANIMATIONS_MOVEMENT = "movement";

		/// <summary>
		/// Префикс для анимаций увеличения.
		/// </summary>
		private const string ANIMATIONS_GROWING = "growing";

		/// <summary>
		/// Префикс для анимаций появления.
		/// </summary>
		private const string ANIMATIONS_SHOW = "show";

		/// <summary>
		/// Путь к иконкам кнопок.
		/// </summary>
		private const string ICONS_PATH = "/Resources/Icons/";

		/// <summary>
		/// Инициализирует класс <see cref="AnimationsHelper"/>.
		/// </summary>
		static AnimationsHelper()
		{
			// GetFields on an enum type returns one static literal field per member, plus the
			// instance field that holds the underlying value.
			var animations = typeof(ChartEffectAnimation).GetFields();
			// All five lists are built once, before any static member is used, and are shared by
			// every caller afterwards.
			m_ChartEffectAnimationItems = new List<ChartEffectAnimation>();
			m_ChartEffectAnimationTurns = new List<ChartEffectAnimation>();
			m_ChartEffectAnimationMovement = new List<ChartEffectAnimation>();
			m_ChartEffectAnimationGrowing = new List<ChartEffectAnimation>();
			m_ChartEffectAnimationShow = new List<ChartEffectAnimation>();
			foreach (var animationItem in animations)
			{
				// IsLiteral keeps only the enum constants and drops the instance value field,
				// which could not be read with a null-like target anyway.
				if (animationItem.IsLiteral)
				{
					// Every constant goes into the full list, and the checks below only sort it
					// into further groups.
					m_ChartEffectAnimationItems.Add((ChartEffectAnimation)animationItem.GetValue(typeof(ChartEffectAnimation)));
					// Matching is a substring test on the lower-cased member name, so TurnsClock
					// becomes "turnsclock" and lands in the turn group. The checks are
					// independent, so one name that holds two prefixes would be added to both
					// groups.
					if (animationItem.Name.ToLower().Contains(ANIMATIONS_TURNS))
					{
						m_ChartEffectAnimationTurns.Add((ChartEffectAnimation)animationItem.GetValue(typeof(ChartEffectAnimation)));
					}

					if (animationItem.Name.ToLower().Contains(ANIMATIONS_GROWING))
					{
						m_ChartEffectAnimationGrowing.Add((ChartEffectAnimation)animationItem.GetValue(typeof(ChartEffectAnimation)));
					}

					if (animationItem.Name.ToLower().Contains(ANIMATIONS_MOVEMENT))
					{
						m_ChartEffectAnimationMovement.Add((ChartEffectAnimation)animationItem.GetValue(typeof(ChartEffectAnimation)));
					}

					// ShowLeft and ShowRight become "showleft" and "showright", which contain
					// "show", so GetAvailableAnimations can strip them out for axis and caption
					// elements.
					if (animationItem.Name.ToLower().Contains(ANIMATIONS_SHOW))
					{
						m_ChartEffectAnimationShow.Add((ChartEffectAnimation)animationItem.GetValue(typeof(ChartEffectAnimation)));
					}
				}
			}
		}

		#region Методы

		/// <summary>
		/// Возвращает иконку.
		/// </summary>
		/// <param name="name">Имя иконки.</param>
		/// <returns></returns>
		public static BitmapImage GetImage(string name)
		{
			// Null and empty names give no image, which lets GetImage(ChartEffectAnimation) pass
			// on unmapped animations without building a URI.
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			else
			{
				// EditorType must be set first, because its Namespace is used as the assembly part
				// of the component URI. For example, a namespace "A.B" and the name "GrowUp" give
				// "/A.B;component/Resources/Icons/GrowUp.png".
				return new BitmapImage(new Uri(string.Format("/{0};component{1}{2}.png", EditorType.Namespace, ICONS_PATH, name), UriKind.Relative));
			}
		}

		/// <summary>
		/// Возвращает элемент диаграммы.
		/// </summary>
		/// <param name="parent">Элемент родитель.</param>
		/// <param name="element">Элемент.</param>
		/// <returns></returns>
		public static DiagramElement GetDiagramElement(SettingsElements parent, string element)
		{
			// Maps a settings tree node, plus an optional axis name for axis nodes, to the diagram
			// element whose animations it edits.
			switch (parent)
			{
				case SettingsElements.Series:

					try
					{
						return DiagramElement.Serie;
					}
					catch (ArgumentException)
					{
						return DiagramElement.DiagramAll;
					}

				case SettingsElements.AxisValue:
					try
					{
						// Enum.Parse ignores case, so "value" and "Value" both give
						// AxisTypes.Value. Null, empty or unknown text throws an
						// ArgumentException, and ArgumentNullException is one of those, so such
						// text falls through to the catch and gets the whole group element.
						BusinessObjects.AxisTypes axis = (BusinessObjects.AxisTypes)Enum.Parse(typeof(BusinessObjects.AxisTypes), element, true);
						switch (axis)
						{
							case BusinessObjects.AxisTypes.Primary:
								return DiagramElement.AxisesLabels;
							case BusinessObjects.AxisTypes.Category:
								return DiagramElement.AxisCategoryLabels;
							case BusinessObjects.AxisTypes.Value:
								return DiagramElement.AxisValueLabels;
							case BusinessObjects.AxisTypes.Secondary:
								return DiagramElement.AxisSecondaryLabels;
							case BusinessObjects.AxisTypes.Value2:
								return DiagramElement.AxisValue2Labels;
							// Enum.Parse also accepts a numeric string such as "99" without
							// checking that it is defined, and such a value ends up here as
							// Unknown.
							default:
								return DiagramElement.Unknown;
						}
					}
					catch (ArgumentException)
					{
						// When the axis name cannot be parsed, the node stands for all axis labels
						// at once.
						return DiagramElement.AxisesLabels;
					}

				case SettingsElements.Axis:
					try
					{
						// The same parse and fallback as the labels case, but the result names the
						// axis element itself. For example, "Category" gives AxisCategory and
						// "xyz" gives Axises.
						BusinessObjects.AxisTypes axis = (BusinessObjects.AxisTypes)Enum.Parse(typeof(BusinessObjects.AxisTypes), element, true);
						switch (axis)
						{
							case BusinessObjects.AxisTypes.Primary:
								return DiagramElement.Axises;
							case BusinessObjects.AxisTypes.Category:
								return DiagramElement.AxisCategory;
							case BusinessObjects.AxisTypes.Value:
								return DiagramElement.AxisValue;
							case BusinessObjects.AxisTypes.Secondary:
								return DiagramElement.AxisSecondary;
							case BusinessObjects.AxisTypes.Value2:
								return DiagramElement.AxisValue2;
							default:
								return DiagramElement.Unknown;
						}
					}
					catch (ArgumentException)
					{
						return DiagramElement.Axises;
					}

				case SettingsElements.HeaderAxis:
					try
					{
						// Uses the same parse as above and maps to the header elements, falling
						// back to AxisesHeaders.
						BusinessObjects.AxisTypes axis = (BusinessObjects.AxisTypes)Enum.Parse(typeof(BusinessObjects.AxisTypes), element, true);
						switch (axis)
						{
							case BusinessObjects.AxisTypes.Primary:
								return DiagramElement.AxisesHeaders;
							case BusinessObjects.AxisTypes.Category:
								return DiagramElement.AxisCategoryHeaders;
							case BusinessObjects.AxisTypes.Value:
								return DiagramElement.AxisValueHeaders;
							case BusinessObjects.AxisTypes.Secondary:
								return DiagramElement.AxisSecondaryHeaders;
							case BusinessObjects.AxisTypes.Value2:
								return DiagramElement.AxisValue2Headers;
							default:
								return DiagramElement.Unknown;
						}
					}
					catch (ArgumentException)
					{
						return DiagramElement.AxisesHeaders;
					}

				case SettingsElements.AxisCaption:
					try
					{
						// Uses the same parse as above and maps to the caption elements, falling
						// back to AxisCaptions.
						BusinessObjects.AxisTypes axis = (BusinessObjects.AxisTypes)Enum.Parse(typeof(BusinessObjects.AxisTypes), element, true);
						switch (axis)
						{
							case BusinessObjects.AxisTypes.Primary:
								return DiagramElement.AxisCaptions;
							case BusinessObjects.AxisTypes.Category:
								return DiagramElement.AxisCategoryCaption;
							case BusinessObjects.AxisTypes.Value:
								return DiagramElement.AxisValueCaption;
							case BusinessObjects.AxisTypes.Secondary:
								return DiagramElement.AxisSecondaryCaption;
							case BusinessObjects.AxisTypes.Value2:
								return DiagramElement.AxisValue2Caption;
							default:
								return DiagramElement.Unknown;
						}
					}
					catch (ArgumentException)
					{
						return DiagramElement.AxisCaptions;
					}

				// These nodes need no element name, because each has exactly one diagram element.
				case SettingsElements.Title:
					return DiagramElement.DiagramCaption;
				case SettingsElements.DataLabels:
					return DiagramElement.DiagramLabels;
				case SettingsElements.Legend:
					return DiagramElement.Legend;
				case SettingsElements.PlotArea:
					return DiagramElement.PlotArea;
				default:
					return DiagramElement.Unknown;
			}
		}

		/// <summary>
		/// Задает активную кнопку.
		/// </summary>
		/// <param name="buttonsContainer">Контейнер кнопок.</param>
		/// <param name="animation">Анимация.</param>
		public static void SetActiveButton(StackPanel buttonsContainer, ChartEffectAnimation animation)
		{
			// Only direct ToggleButton children are visited. Exactly the buttons whose Tag text
			// equals the animation's member name get checked, and every other one is unchecked, so
			// calling this with an animation that has no button clears them all.
			foreach (var button in buttonsContainer.Children.Cast<FrameworkElement>().Where(x => x is ToggleButton))
			{
				((ToggleButton)button).IsChecked = ((ToggleButton)button).Tag.ToString() == animation.ToString();
			}
		}

		/// <summary>
		/// Показывает является ли элемент элементом диаграмы.
		/// </summary>
		/// <param name="element">Элемент.</param>
		/// <returns>Является ли элемент элементом диаграмы.</returns>
		public static bool IsDiagramElement(DiagramElement element)
		{
			// Only the collective Series element counts here. A single Serie or any axis gives
			// false, and that keeps the nested apply-mode panel disabled in the Update methods.
			return (element == DiagramElement.Series);
		}

		/// <summary>
		/// Возвращает значение применения анимации.
		/// </summary>
		/// <param name="buttonsContainer">Контейнер кнопок.</param>
		/// <returns></returns>
		public static ChartEffectSeriesAnimationApply? GetApplyValue(StackPanel buttonsContainer)
		{
			// Only the first nested StackPanel among the children is inspected, and the method
			// returns after it whatever the panel holds.
			foreach (var item in buttonsContainer.Children)
			{
				if (item is StackPanel)
				{
					var children = ((StackPanel)item).Children.Cast<FrameworkElement>().Where(x => x is ToggleButton);
					foreach (var element in children)
					{
						// Buttons are checked in order, so a disabled button met before any
						// checked one makes the result null. A checked button placed before a
						// disabled one is still returned.
						if (!((ToggleButton)element).IsEnabled)
						{
							return default(ChartEffectSeriesAnimationApply?);
						}

						// IsChecked is null for a three-state button in its middle state, and such
						// a button is skipped like an unchecked one.
						if (((ToggleButton)element).IsChecked.HasValue)
						{
							if (((ToggleButton)element).IsChecked.Value)
							{
								// The checked button's Tag must be a
								// ChartEffectSeriesAnimationApply member name, in any case, or
								// Enum.Parse throws.
								return (ChartEffectSeriesAnimationApply)Enum.Parse(typeof(ChartEffectSeriesAnimationApply),
									((ToggleButton)element).Tag.ToString(), true);
							}
						}
					}

					// When the panel has no checked button there is no apply mode to report.
					return default(ChartEffectSeriesAnimationApply?);
				}
			}

			return default(ChartEffectSeriesAnimationApply?);
		}

		/// <summary>
		/// Обновляет панель кнопок.
		/// </summary>
		/// <param name="buttonsContainer">Контейнер кнопок.</param>
		/// <param name="timeLineContainer">Контейнер временной шкалы.</param>
		/// <param name="element">Элемент диаграммы.</param>
		public static void UpdateButtonsPanel(StackPanel buttonsContainer, ListBox timeLineContainer, DiagramElement element)
		{
			// The container must hold a PlayStopButton, because the result is used without a null
			// check. Play is enabled only while the timeline has at least one item.
			var playButton = (Button)buttonsContainer.Children.Cast<FrameworkElement>().FirstOrDefault(x => x is PlayStopButton);
			playButton.IsEnabled = timeLineContainer.Items.Count > 0;

			// The first nested StackPanel holds the apply-mode toggles that GetApplyValue reads.
			var containerShowAnimations = (StackPanel)buttonsContainer.Children.Cast<FrameworkElement>().FirstOrDefault(x => x is StackPanel);
			var animationsList = GetAvailableAnimations(element);
			// This sets the direct toggles from availability alone, and
			// DisableUnavailableAnimations below rewrites the same flags and then disables any
			// conflicting families.
			EnableAnimations(buttonsContainer, animationsList);

			if (containerShowAnimations != null)
			{
				bool isEnable = IsDiagramElement(element);
				// All is used only to run the lambda over every child, since it returns true and
				// never stops early. Each child must be a ToggleButton, or the cast throws.
				containerShowAnimations.Children.Cast<FrameworkElement>().All(x => { ((ToggleButton)x).IsEnabled = isEnable; return true; });
			}

			// Each timeline entry must be a ListBoxItem whose Content is a TimeLineItem, and that
			// list drives the conflict pass.
			DisableUnavailableAnimations(element, buttonsContainer, timeLineContainer.Items.Cast<FrameworkElement>().Select(x => (TimeLineItem)((ListBoxItem)x).Content).ToList());
		}

		/// <summary>
		/// Обновляет кнопки для правой панели
		/// </summary>
		/// <param name="buttonsContainer">Контейнер кнопок.</param>
		/// <param name="timeLineContainer">Контейнер временной шкалы.</param>
		/// <param name="element">Элемент диаграммы.</param>
		public static void UpdateButtonsForTree(StackPanel buttonsContainer, ListBox timeLineContainer, DiagramElement element)
		{
			// Play is enabled the same way as in UpdateButtonsPanel, and again a PlayStopButton
			// must be present.
			var playButton = (Button)buttonsContainer.Children.Cast<FrameworkElement>().FirstOrDefault(x => x is PlayStopButton);
			playButton.IsEnabled = timeLineContainer.Items.Count > 0;
			// Every direct toggle is unchecked and reset to enabled, and the call below then
			// narrows IsEnabled to what the selected element allows. The nested apply-mode panel
			// is left as it is.
			foreach (var animation in buttonsContainer.Children.Cast<FrameworkElement>().Where(x => x is ToggleButton))
			{
				((ToggleButton)animation).IsEnabled = true;
				((ToggleButton)animation).IsChecked = false;
			}
		   
			DisableUnavailableAnimations(element, buttonsContainer, timeLineContainer.Items.Cast<FrameworkElement>().Select(x => (TimeLineItem)((ListBoxItem)x).Content).ToList());
		}

		/// <summary>
		/// Обновляет кнопки для панели временной шкалы.
		/// </summary>
		/// <param name="buttonsContainer">Контейнер кнопок.</param>
		/// <param name="timeLineContainer">Контейнер временной шкалы.</param>
		/// <param name="element">Элемент диаграммы.</param>
		public static void UpdateButtonsForTimeLine(StackPanel buttonsContainer, ListBox timeLineContainer, DiagramElement element)
		{
			// Same as UpdateButtonsPanel without the final conflict pass, so animations already on
			// the timeline do not disable their families here.
			var playButton = (Button)buttonsContainer.Children.Cast<FrameworkElement>().FirstOrDefault(x => x is PlayStopButton);
			playButton.IsEnabled = timeLineContainer.Items.Count > 0;

			var containerShowAnimations = (StackPanel)buttonsContainer.Children.Cast<FrameworkElement>().FirstOrDefault(x => x is StackPanel);
			var animationsList = GetAvailableAnimations(element);
			EnableAnimations(buttonsContainer, animationsList);

			if (containerShowAnimations != null)
			{
				bool isEnable = IsDiagramElement(element);
				containerShowAnimations.Children.Cast<FrameworkElement>().All(x => { ((ToggleButton)x).IsEnabled = isEnable; return true; });
			}
		}

		/// <summary>
		/// Проверяет есть ли свойство во временной шкале.
		/// </summary>
		/// <param name="timeLineContainer">Контейнер временной шкалы.</param>
		/// <param name="element">Элемент диаграммы.</param>
		/// <returns>Содержит ли эту свойство в себе временная шкала.</returns>
		public static bool ContainsElement(ListBox timeLineContainer, DiagramElement element)
		{
			// True when any timeline entry animates exactly this element. Parent and child groups
			// are not taken into account.
			return timeLineContainer.Items.Cast<FrameworkElement>()
				.FirstOrDefault(x => ((TimeLineItem)((ListBoxItem)x).Content).Element == element) != null;
		}

		/// <summary>
		/// Проверяет есть ли серия во временной шкале.
		/// </summary>
		/// <param name="timeLineContainer">Контейнер временной шкалы.</param>
		/// <param name="item">Серия.</param>
		/// <returns>Содержит ли эту серию в себе временная шкала.</returns>
		public static bool ContainsSerieElement(ListBox timeLineContainer, SerieElement item)
		{
			// Series are matched by Index, not by reference, and entries with no Serie are
			// skipped, so an axis entry never matches.
			return timeLineContainer.Items.Cast<FrameworkElement>()
				.FirstOrDefault(x => (((TimeLineItem)((ListBoxItem)x).Content).Serie != null) &&
					(((TimeLineItem)((ListBoxItem)x).Content).Serie.Index == item.Index)) != null;
		}

		/// <summary>
		/// Возвращает картинку по анимации.
		/// </summary>
		/// <param name="animation">Анимация.</param>
		/// <returns>Картинка.</returns>
		public static BitmapImage GetImage(ChartEffectAnimation animation)
		{
			// Stays empty for any animation that is not listed below, which then gives a null
			// image.
			string name = string.Empty;
			switch (animation)
			{
				case ChartEffectAnimation.Appearance:
					name = "OpacityInc";
					break;
				case ChartEffectAnimation.GrowingTop:
					name = "GrowUp";
					break;
				case ChartEffectAnimation.GrowingBottom:
					name = "GrowDown";
					break;
				case ChartEffectAnimation.GrowingLeft:
					name = "GrowLeft";
					break;
				case ChartEffectAnimation.GrowingRight:
					name = "GrowRight";
					break;
				case ChartEffectAnimation.MovingTop:
					name = "MoveTop";
					break;
				case ChartEffectAnimation.MovingBottom:
					name = "MoveBottom";
					break;
				case ChartEffectAnimation.MovingLeft:
					name = "MoveLeft";
					break;
				case ChartEffectAnimation.MovingRight:
					name = "MoveRight";
					break;
				case ChartEffectAnimation.TurnsClock:
					name = "RotateCW";
					break;
				case ChartEffectAnimation.TurnsAntiClock:
					name = "RotateCCW";
					break;
				case ChartEffectAnimation.ShowLeft:
					name = "ShowLeft";
					break;
				case ChartEffectAnimation.ShowRight:
					name = "ShowRight";
					break;
			}

			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			else
			{
				// The icon file name may differ from the animation name, for example TurnsClock
				// uses "RotateCW".
				return GetImage(name);
			}
		}

		/// <summary>
		/// Проверяет существует ли анимация для выбранного элемента.
		/// </summary>
		/// <param name="element">Выделенный элемент.</param>
		/// <param name="animation">Анимация.</param>
		/// <returns>Показывает существует ли анимация для выбранного элемента.</returns>
		public static bool IsAvailableAnimation(DiagramElement element, ChartEffectAnimation animation)
		{
			// Builds the full availability list on each call and then tests it.
			return GetAvailableAnimations(element).Contains(animation);
		}

		/// <summary>
		/// Возвращает список доступных анимаций.
		/// </summary>
		/// <param name="element">Выбранный элемент диаграммы.</param> 
		/// <returns>Список допустимых анимаций.</returns>
		private static List<ChartEffectAnimation> GetAvailableAnimations(DiagramElement element)
		{
			// Sets which groups each element may use: single or all series lose the turns, axis
			// elements lose turns and show, and captions, legend, labels and plot area lose only
			// show. Any other element, such as DiagramAll or Unknown, gets an empty list, so all
			// of its buttons end up disabled.
			switch (element)
			{
				case DiagramElement.Serie:
				case DiagramElement.Series:
					// Except works like a set difference and also removes duplicates. With the
					// groups above, Series keeps Appearance, the growing, moving and show
					// animations, but neither turn.
					return m_ChartEffectAnimationItems.Except(m_ChartEffectAnimationTurns).ToList();
				case DiagramElement.Axises:
				case DiagramElement.AxisCategory:
				case DiagramElement.AxisValue:
				case DiagramElement.AxisSecondary:
				case DiagramElement.AxisesHeaders:
				case DiagramElement.AxisCategoryHeaders:
				case DiagramElement.AxisValueHeaders:
				case DiagramElement.AxisSecondaryHeaders:
				case DiagramElement.AxisesLabels:
				case DiagramElement.AxisCategoryLabels:
				case DiagramElement.AxisValueLabels:
				case DiagramElement.AxisSecondaryLabels:
				case DiagramElement.AxisValue2:
				case DiagramElement.AxisValue2Headers:
				case DiagramElement.AxisValue2Labels:
					return m_ChartEffectAnimationItems.Except(m_ChartEffectAnimationTurns).Except(m_ChartEffectAnimationShow).ToList();
				case DiagramElement.DiagramCaption:
				case DiagramElement.Legend:
				case DiagramElement.AxisCaptions:
				case DiagramElement.AxisCategoryCaption:
				case DiagramElement.AxisValueCaption:
				case DiagramElement.AxisSecondaryCaption:
				case DiagramElement.DiagramLabels:
				case DiagramElement.PlotArea:
				case DiagramElement.AxisValue2Caption:
					return m_ChartEffectAnimationItems.Except(m_ChartEffectAnimationShow).ToList();
				default:
					return new List<ChartEffectAnimation>();
			}
		}

		/// <summary>
		/// Устанавливает доступные анимации.
		/// </summary>
		/// <param name="buttonsContainer">Контейнер кнопок.</param>
		/// <param name="animations">Список анимаций.</param>
		private static void EnableAnimations(StackPanel buttonsContainer, List<ChartEffectAnimation> animations)
		{
			// Names are compared as exact strings against the button Tags, so a Tag must match the
			// enum member's spelling and case.
			var animationsNames = animations.Select(x => x.ToString()).ToList();
			// Only direct children are visited, so the nested apply-mode panel is not changed
			// here.
			foreach (var element in buttonsContainer.Children)
			{
				if (element is ToggleButton)
				{
					var animation = (ToggleButton)element;
					if (!animationsNames.Contains(animation.Tag.ToString()))
					{
						((ToggleButton)element).IsEnabled = false;
					}
					else
					{
						((ToggleButton)element).IsEnabled = true;
					}
				}
			}
		}

		/// <summary>
		/// Возвращает родительский элемент для элемента.
		/// </summary>
		/// <param name="element">Элемент.</param>
		/// <returns>Родительский элемент.</returns>
		private static DiagramElement? GetParentElement(DiagramElement element)
		{
			// Links each axis part to the group element that covers all four axes. Chart-type
			// elements lead to DiagramAll, and top-level elements get null.
			switch (element)
			{
				case DiagramElement.DiagramBars:
				case DiagramElement.DiagramLines:
				case DiagramElement.DiagramMultiple:
				case DiagramElement.DiagramCircles:
				case DiagramElement.DiagramRadar:
				case DiagramElement.DiagramAreas:
					return DiagramElement.DiagramAll;
				case DiagramElement.AxisCategory:
				case DiagramElement.AxisValue:
				case DiagramElement.AxisSecondary:
				case DiagramElement.AxisValue2:
					return DiagramElement.Axises;
				case DiagramElement.AxisCategoryHeaders:
				case DiagramElement.AxisValueHeaders:
				case DiagramElement.AxisSecondaryHeaders:
				case DiagramElement.AxisValue2Headers:
					return DiagramElement.AxisesHeaders;
				case DiagramElement.AxisCategoryLabels:
				case DiagramElement.AxisValueLabels:
				case DiagramElement.AxisSecondaryLabels:
				case DiagramElement.AxisValue2Labels:
					return DiagramElement.AxisesLabels;
				case DiagramElement.AxisCategoryCaption:
				case DiagramElement.AxisValueCaption:
				case DiagramElement.AxisSecondaryCaption:
				case DiagramElement.AxisValue2Caption:
					return DiagramElement.AxisCaptions;
				default:
					return null;
			}
		}

		/// <summary>
		/// Возвращает дочерние элементы для элемента.
		/// </summary>
		/// <param name="element">Элемент.</param>
		/// <returns>Дочерние элементы.</returns>
		private static List<DiagramElement> GetChildrenElements(DiagramElement element)
		{
			// The reverse of GetParentElement for the four axis groups only. The chart-type
			// children of DiagramAll are not listed, so any other element gets an empty list.
			switch (element)
			{
				case DiagramElement.Axises:
					return new List<DiagramElement>() { DiagramElement.AxisCategory, DiagramElement.AxisValue, DiagramElement.AxisSecondary, DiagramElement.AxisValue2, };
				case DiagramElement.AxisesHeaders:
					return new List<DiagramElement>() { DiagramElement.AxisCategoryHeaders, DiagramElement.AxisValueHeaders, DiagramElement.AxisSecondaryHeaders, DiagramElement.AxisValue2Headers, };
				case DiagramElement.AxisesLabels:
					return new List<DiagramElement>() { DiagramElement.AxisCategoryLabels, DiagramElement.AxisValueLabels, DiagramElement.AxisSecondaryLabels, DiagramElement.AxisValue2Labels, };
				case DiagramElement.AxisCaptions:
					return new List<DiagramElement>() { DiagramElement.AxisCategoryCaption, DiagramElement.AxisValueCaption, DiagramElement.AxisSecondaryCaption, DiagramElement.AxisValue2Caption, };
				default:
					return new List<DiagramElement>();
			}
		}

		/// <summary>
		/// Returns the family of buttons that clash with an animation already placed on the
		/// timeline. Growing and turning form one family, the four moving directions another, and
		/// Appearance blocks only itself. Show animations and anything unlisted give null, which
		/// the caller skips.
		/// </summary>
		private static List<ChartEffectAnimation> GetUnavailableAnimations(ChartEffectAnimation animation)
		{
			List<ChartEffectAnimation> result = null;
			switch (animation)
			{
				case ChartEffectAnimation.GrowingTop:
				case ChartEffectAnimation.GrowingBottom:
				case ChartEffectAnimation.GrowingLeft:
				case ChartEffectAnimation.GrowingRight:
				case ChartEffectAnimation.TurnsClock:
				case ChartEffectAnimation.TurnsAntiClock:
					// One growing or turning entry disables all six growing and turning buttons,
					// including the one that is already used.
					result = new List<ChartEffectAnimation>() { ChartEffectAnimation.GrowingBottom, ChartEffectAnimation.GrowingLeft, ChartEffectAnimation.GrowingRight, ChartEffectAnimation.GrowingTop, ChartEffectAnimation.TurnsAntiClock, ChartEffectAnimation.TurnsClock, };
					break;
				case ChartEffectAnimation.MovingTop:
				case ChartEffectAnimation.MovingBottom:
				case ChartEffectAnimation.MovingLeft:
				case ChartEffectAnimation.MovingRight:
					result = new List<ChartEffectAnimation>() { ChartEffectAnimation.MovingBottom, ChartEffectAnimation.MovingLeft, ChartEffectAnimation.MovingRight, ChartEffectAnimation.MovingTop, };
					break;
				case ChartEffectAnimation.Appearance:
					result = new List<ChartEffectAnimation>() { ChartEffectAnimation.Appearance };
					break;
			}

			return result;
		}

		/// <summary>
		/// Обновляет кнопки в зависимости от выбранного элемента.
		/// </summary>
		/// <param name="selectedItem">Выбранный элемент.</param>
		/// <param name="buttonsPanel">Панель кнопок.</param>
		/// <param name="timeLineItems">Список свойств для анимации.</param>
		private static void DisableUnavailableAnimations(DiagramElement selectedItem, StackPanel buttonsPanel, List<TimeLineItem> timeLineItems)
		{
			// Availability follows the selected element; then the family of each animation that
			// the timeline already holds for the element, its parent or its child group is disabled.
			var availableAnimations = GetAvailableAnimations(selectedItem);
			// Unlike EnableAnimations, this parses each Tag back to the enum ignoring case, so
			// every direct toggle's Tag must be a ChartEffectAnimation member name or Enum.Parse
			// throws.
			foreach (var button in buttonsPanel.Children.Cast<FrameworkElement>().Where(x => x is ToggleButton))
			{
				((ToggleButton)button).IsEnabled = availableAnimations.Contains((ChartEffectAnimation)Enum.Parse(typeof(ChartEffectAnimation), ((ToggleButton)button).Tag.ToString(), true));
			}

			// For a top-level element parentElement is null. The lifted comparison on the next
			// line is then false for every item, so only the element itself and its children
			// count.
			var parentElement = GetParentElement(selectedItem);
			var childrenElements = GetChildrenElements(selectedItem);
			// For example, with AxisValue selected its parent is Axises. A timeline entry of
			// MovingLeft on Axises disables all four moving buttons, while an entry on the sibling
			// AxisCategory is ignored.
			foreach (var item in timeLineItems.Where(x => x.Element == selectedItem || x.Element == parentElement || childrenElements.Contains(x.Element)))
			{
				var unavailableAnimations = GetUnavailableAnimations(item.Animation);
				// A null family, as for show animations, blocks nothing, so the loop moves on to
				// the next timeline item.
				if (unavailableAnimations == null) continue;
				foreach (var animation in unavailableAnimations)
				{
					DisableAnimation(buttonsPanel, animation);
				}
			}
		}

		#endregion

		#region Методы для кнопок анимации появления

		/// <summary>
		/// Проверяет и устанавливает доступность кнопок Show анимаций.
		/// </summary>
		/// <param name="element">Элемент.</param>
		/// <param name="dgmType">Тип диаграмы.</param>
		/// <param name="serieType">Тип серии.</param>
		/// <param name="buttonsPanel">Панель кнопок.</param>
		public static void CheckButtonsForShowAnimations(DiagramElement element, ChartType dgmType, SeriesChartType? serieType, StackPanel buttonsPanel)
		{
			// Show buttons are found by their Name containing "show" and not by their Tag, and
			// buttons without it keep their current state.
			foreach (var button in buttonsPanel.Children.Cast<FrameworkElement>().Where(x => x is ToggleButton))
			{
				if (((ToggleButton)button).Name.ToLower().Contains(ANIMATIONS_SHOW))
				{
					// In a bar chart, show is allowed for one series or all series, and continue
					// skips the checks below.
					if (dgmType == ChartType.Bars)
					{
						if (element == DiagramElement.Series || element == DiagramElement.Serie)
						{
							((ToggleButton)button).IsEnabled = true;
							continue;
						}
					}

					// In a mixed chart, show is allowed for all series, or for one series only
					// when its type is known to be Bar. For example, a Serie with a null serieType
					// is disabled.
					if (dgmType == ChartType.Multiple && element == DiagramElement.Series)
					{
						((ToggleButton)button).IsEnabled = true;
					}
					else if (dgmType == ChartType.Multiple && element == DiagramElement.Serie && serieType.HasValue && serieType.Value == SeriesChartType.Bar)
					{
						((ToggleButton)button).IsEnabled = true;
					}
					else
					{
						((ToggleButton)button).IsEnabled = false;
					}
				}
			}
		}

		/// <summary>
		/// Отключает кнопку анимации.
		/// </summary>
		/// <param name="buttonsContainer">Контейнер кнопок.</param>
		/// <param name="animation">Анимация.</param>
		private static void DisableAnimation(StackPanel buttonsContainer, ChartEffectAnimation animation)
		{
			// Only disables buttons and never enables one, so the result depends on the
			// availability pass that runs first. Every direct toggle whose Tag equals the member
			// name is affected.
			foreach (var button in buttonsContainer.Children.Cast<FrameworkElement>().Where(x => x is ToggleButton))
			{
				if (((ToggleButton)button).Tag.ToString() == animation.ToString())
				{
					((ToggleButton)button).IsEnabled = false;
				}
			}
		}

		#endregion
	}
}
