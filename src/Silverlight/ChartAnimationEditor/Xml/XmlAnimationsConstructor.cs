/*
 * Turns a list of chart-element animation descriptions into an XML string. Items are collected
 * with Add, and GetXml groups them and writes one document under a silverlight root. GetGroups
 * first groups the items by their diagram element; serie items are then split again by series
 * index. Each resulting XmlContentGroup works out from its element which parent tag it goes under,
 * what tag its animation children get and what For value it carries. GetXml gathers the groups
 * that share a parent tag under one element of that name, and each group writes one Animations
 * element. Items stay in the list until Clear is called, so repeated GetXml calls include all of
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlalix.P5.Silverlight.Controls;
using System.Xml.Linq;
using Dorlalix.P5.Silverlight.ChartAnimationEditor.Animations;

namespace Dorlalix.P5.Silverlight.ChartAnimationEditor.Xml
{
    /// <summary>
    /// Конструктор xml анимаций для диаграмм.
    /// </summary>
    public class XmlAnimationsConstructor
    {
        #region Fields (1)

        /// <summary>
        /// Items added since construction or the last Clear. Their order decides the order of
        /// groups and of elements in the output, because GroupBy keeps first-appearance order.
        /// </summary>
        private List<XmlContent> m_ContentsCollection;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlAnimationsConstructor"/> class.
        /// </summary>
        public XmlAnimationsConstructor()
        {
            m_ContentsCollection = new List<XmlContent>();
        }

        #endregion Constructors

        #region Methods (4)

        // Public Methods (3) 

        /// <summary>
        /// Добавляет xml анимации.
        /// </summary>
        /// <param name="content">Анимация.</param>
        public void Add(XmlContent content)
        {
            // Items are not checked, and duplicates are kept, so each copy later writes its own
            // child element.
            m_ContentsCollection.Add(content);
        }

        /// <summary>
        /// Очищает добавленные анимации.
        /// </summary>
        public void Clear()
        {
            m_ContentsCollection.Clear();
        }

        /// <summary>
        /// Возвращает xml.
        /// </summary>
        /// <returns></returns>
        public string GetXml()
        {
            // The root is always silverlight with ParseXmlNode set to false, and every parent
            // element is appended under it.
            var source = new XDocument(new XDeclaration("1.0", "utf-8", null), new XElement("silverlight", new XAttribute("ParseXmlNode", false)));
            var children = GetGroups();
            // Groups with the same parent tag are merged here even when they came from different
            // diagram elements. For example, an Axises group and an AxisValue group both land
            // under one Axises element, in the order the groups were built.
            var parents = children.GroupBy(x => x.Parent).ToList();
            foreach (var parent in parents)
            {
                var parentElement = new XElement(parent.Key);
                foreach (var item in parent)
                {
                    // Each group adds one Animations element, so a parent tag holds one of them
                    // per group, such as one per series index under Series.
                    parentElement.Add(item.GetXml());
                }
                source.Root.Add(parentElement);
            }

            // With no items added, the result holds only the silverlight root with its attribute.
            return source.ToString();
        }

        // Private Methods (1) 

        /// <summary>
        /// Возвращает группы анимаций.
        /// </summary>
        /// <returns></returns>
        private List<XmlContentGroup> GetGroups()
        {
            var groups = new List<XmlContentGroup>();
            XmlContentGroup group;
            // Example: items for Legend, Serie index 0, Legend and Serie index 1 give two outer
            // groups, Legend and then Serie. The Legend group holds both legend items.
            var collGroups = m_ContentsCollection.GroupBy(x => x.Element);
            foreach (var collGroup in collGroups)
            {
                // Serie and Series stay separate outer groups, but both go through this branch and
                // are split by series index. As a result, a Series item and a Serie item with the
                // same index end up in two groups with the same For value, both under the Series
                // parent.
                if(collGroup.Key == DiagramElement.Serie || collGroup.Key == DiagramElement.Series)
                {
                    // SerieElement is read only on this branch, so it has to be set on serie
                    // items. The index becomes the group's For value, and -1 stands for all
                    // series.
                    var innerGroups = collGroup.GroupBy(x => x.SerieElement.Index);
                    foreach (var innerGroup in innerGroups)
                    {
                        group = new XmlContentGroup(innerGroup.Key);
                        foreach (var item in innerGroup)
                        {
                            // An item with no Apply leaves the group value untouched, so the last
                            // non-null Apply in the index group wins. For example, Apply values A,
                            // null, B give B; the comparison only skips rewriting the same text.
                            if(item.Apply != null)
                            {
                                if(group.Apply != item.Apply.Value.ToString())
                                {
                                    group.Apply = item.Apply.Value.ToString();
                                }
                            }
                            group.Add(item);                            
                        }
                        groups.Add(group);
                    }
                    continue;
                }
                // Every other element gets one group holding all of its items. Apply is never set
                // on this path, so these groups write no Apply attribute.
                group = new XmlContentGroup(collGroup.Key);
                foreach (var item in collGroup)
                {
                    group.Add(item);
                }
                groups.Add(group);
            }

            return groups;
        }

        #endregion Methods

        #region Nested Classes (1)

        /// <summary>
        /// Группа анимаций.
        /// </summary>
        private class XmlContentGroup
        {
            #region Constants (27)

            /// <summary>
            /// Для атрибута анимаций. Осей.
            /// </summary>
            private const string FOR_ATTRIBUTE_AXES_ALL = "*";

            /// <summary>
            /// Для атрибута анимаций. Категориальные оси.
            /// </summary>
            private const string FOR_ATTRIBUTE_AXES_CATEGORY = "category";

            /// <summary>
            /// Для атрибута анимаций. Значения оси.
            /// </summary>
            private const string FOR_ATTRIBUTE_AXES_VALUE = "value";

            /// <summary>
            /// Для атрибута анимаций. Дополнительные оси.
            /// </summary>
            private const string FOR_ATTRIBUTE_AXES_SECONDARY = "secondary";

            /// <summary>
            /// Для атрибута анимаций. Дополнительные оси.
            /// </summary>
            private const string FOR_ATTRIBUTE_AXES_VALUE2 = "value2";

            /// <summary>
            /// Элемент диаграмм.
            /// </summary>
            private const string XML_ELEMENT_DIAGRAMS = "Diagrams";

            /// <summary>
            /// Элемент подписей.
            /// </summary>
            private const string XML_ELEMENT_LABELS = "Labels";

            /// <summary>
            /// Элемент легенды.
            /// </summary>
            private const string XML_ELEMENT_LEGEND = "Legend";

            /// <summary>
            /// Элемент осей.
            /// </summary>
            private const string XML_ELEMENT_AXISES = "Axises";

            /// <summary>
            /// Элемент заголовков осей.
            /// </summary>
            private const string XML_ELEMENT_AXISHEADERS = "AxisHeaders";

            /// <summary>
            /// Элемент заголовков осей.
            /// </summary>
            private const string XML_ELEMENT_AXISCAPTIONS = "AxisCaptions";

            /// <summary>
            /// Элемент заголовка диаграммы.
            /// </summary>
            private const string XML_ELEMENT_DIAGRAMCAPTION = "DiagramCaption";

            /// <summary>
            /// Элемент подписей диаграммы.
            /// </summary>
            private const string XML_ELEMENT_DIAGRAMLABELS = "DiagramLabels";

            /// <summary>
            /// Элемент анимаций на диграмме.
            /// </summary>
            private const string XML_ELEMENT_SERIES = "Series";

            /// <summary>
            /// Элемент анимаций на диграмме.
            /// </summary>
            private const string XML_ELEMENT_PLOTAREA = "PlotArea";

            /// <summary>
            /// Анимация серий диаграммы.
            /// </summary>
            private const string XML_ELEMENT_SERIES_ANIMATION = "SeriesAnimation";

            /// <summary>
            /// Анимация подписей диаграммы.
            /// </summary>
            private const string XML_ELEMENT_LABELS_ANIMATION = "LabelAnimation";

            /// <summary>
            /// Анимация легенды.
            /// </summary>
            private const string XML_ELEMENT_LEGEND_ANIMATION = "LegendAnimation";

            /// <summary>
            /// Анимация осей.
            /// </summary>
            private const string XML_ELEMENT_AXISES_ANIMATION = "AxisAnimation";

            /// <summary>
            /// Анимация заголовков осей.
            /// </summary>
            private const string XML_ELEMENT_AXISHEADERS_ANIMATION = "AxisHeaderAnimation";

            /// <summary>
            /// Анимация заголовков осей.
            /// </summary>
            private const string XML_ELEMENT_AXISCAPTIONS_ANIMATION = "CaptionAnimation";

            /// <summary>
            /// Анимация заголовка диаграммы.
            /// </summary>
            private const string XML_ELEMENT_DIAGRAMCAPTION_ANIMATION = "CaptionAnimation";

            /// <summary>
            /// Анимация подписей диаграммы.
            /// </summary>
            private const string XML_ELEMENT_DIAGRAMLABELS_ANIMATION = "DiagramLabelAnimation";

            /// <summary>
            /// Анимация области диаграммы. 
            /// </summary>
            private const string XML_ELEMENT_PLOTAREA_ANIMATION = "PlotAreaAnimation";

            /// <summary>
            /// Элемент анимации.
            /// </summary>
            public const string XML_ELEMENT_ANIMATIONS = "Animations";

            /// <summary>
            /// Атрибут анимации.
            /// </summary>
            public const string XML_ATTRIBUTE_FOR = "For";

            /// <summary>
            /// Атрибут анимации.
            /// </summary>
            public const string XML_ATTRIBUTE_APPLY = "Apply";

            #endregion Constants

            #region Fields (1)

            /// <summary>
            /// Анимации.
            /// </summary>
            private List<XmlContent> m_Contents;

            #endregion Fields

            #region Properties (4)

            /// <summary>
            /// Тег родителя.
            /// </summary>
            public string Parent
            {
                get;
                private set;
            }

            /// <summary>
            /// Значение атрибута для анимаций.
            /// </summary>
            public string ForValue
            {
                get;
                private set;
            }

            /// <summary>
            /// Тэг дочерних элементов.
            /// </summary>
            public string ChildName
            {
                get;
                private set;
            }

            /// <summary>
            /// Значение атрибута Apply.
            /// </summary>
            public string Apply
            {
                // The setter is public so that GetGroups can fill it in. The value is written as
                // the Apply attribute only when it is non-empty.
                get;
                set;
            }

            #endregion Properties

            #region Constructors (2)

            /// <summary>
            /// Initializes a new instance of the <see cref="XmlContentGroup"/> class.
            /// </summary>
            /// <param name="element">Element.</param>
            public XmlContentGroup(DiagramElement element)
            {
                // Each of the three values depends only on the element. An element that none of
                // the switches lists, such as Series, gets empty strings for all three, which is
                // why Series items are built through the index constructor instead.
                m_Contents = new List<XmlContent>();
                ForValue = GetForValue(element);
                ChildName = GetChildElementName(element);
                Parent = GetParentName(element);
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="XmlContentGroup"/> class.
            /// </summary>
            /// <param name="serieIndex">Индекс серии.</param>
            public XmlContentGroup(int serieIndex)
                : this(DiagramElement.Serie)
            {
                // Chaining to Serie gives the Series parent tag and SeriesAnimation children. Then
                // the empty For value that GetForValue returns for Serie is replaced by the index,
                // with -1 turned into the same * wildcard used for all axes. For example, index 3
                // gives For="3".
                if (serieIndex == -1)
                {
                    ForValue = "*";
                }
                else
                {
                    ForValue = serieIndex.ToString();
                }
            }

            #endregion Constructors

            #region Methods (5)

            // Private Methods (3) 

            /// <summary>
            /// Возвращает значение атирбута For.
            /// </summary>
            /// <param name="element">Element.</param>
            /// <returns></returns>
            private string GetForValue(DiagramElement element)
            {
                // Axis variants collapse by axis kind: the plain, Headers, Labels and Caption
                // forms of one axis share a For value, and the generic forms get the wildcard.
                // Elements not listed, such as Legend or PlotArea, get an empty value and so write
                // no For attribute.
                switch (element)
                {
                    case DiagramElement.Axises:
                    case DiagramElement.AxisesHeaders:
                    case DiagramElement.AxisesLabels:
                    case DiagramElement.AxisCaptions:
                        return FOR_ATTRIBUTE_AXES_ALL;
                    case DiagramElement.AxisCategory:
                    case DiagramElement.AxisCategoryHeaders:
                    case DiagramElement.AxisCategoryLabels:
                    case DiagramElement.AxisCategoryCaption:
                        return FOR_ATTRIBUTE_AXES_CATEGORY;
                    case DiagramElement.AxisValue:
                    case DiagramElement.AxisValueHeaders:
                    case DiagramElement.AxisValueLabels:
                    case DiagramElement.AxisValueCaption:
                        return FOR_ATTRIBUTE_AXES_VALUE;
                    case DiagramElement.AxisValue2:
                    case DiagramElement.AxisValue2Headers:
                    case DiagramElement.AxisValue2Labels:
                    case DiagramElement.AxisValue2Caption:
                        return FOR_ATTRIBUTE_AXES_VALUE2;
                    case DiagramElement.AxisSecondary:
                    case DiagramElement.AxisSecondaryHeaders:
                    case DiagramElement.AxisSecondaryLabels:
                    case DiagramElement.AxisSecondaryCaption:
                        return FOR_ATTRIBUTE_AXES_SECONDARY;
                    default:
                        return string.Empty;
                }
            }

            /// <summary>
            /// Возвращает название родителя.
            /// </summary>
            /// <param name="element">Element.</param>
            /// <returns></returns>
            private string GetParentName(DiagramElement element)
            {
                // Picks the tag that the group is nested under. All axis kinds of one feature
                // share a parent; for example, AxisValueHeaders and AxisesHeaders both go under
                // AxisHeaders, and only their For values tell them apart. Axis labels go under
                // Labels, not DiagramLabels.
                switch (element)
                {
                    case DiagramElement.DiagramCaption:
                        return XML_ELEMENT_DIAGRAMCAPTION;
                    case DiagramElement.Axises:
                    case DiagramElement.AxisCategory:
                    case DiagramElement.AxisValue:
                    case DiagramElement.AxisSecondary:
                    case DiagramElement.AxisValue2:
                        return XML_ELEMENT_AXISES;
                    case DiagramElement.AxisesHeaders:
                    case DiagramElement.AxisCategoryHeaders:
                    case DiagramElement.AxisValueHeaders:
                    case DiagramElement.AxisSecondaryHeaders:
                    case DiagramElement.AxisValue2Headers:
                        return XML_ELEMENT_AXISHEADERS;
                    case DiagramElement.AxisesLabels:
                    case DiagramElement.AxisCategoryLabels:
                    case DiagramElement.AxisValueLabels:
                    case DiagramElement.AxisSecondaryLabels:
                    case DiagramElement.AxisValue2Labels:
                        return XML_ELEMENT_LABELS;
                    case DiagramElement.Legend:
                        return XML_ELEMENT_LEGEND;
                    case DiagramElement.AxisCaptions:
                    case DiagramElement.AxisCategoryCaption:
                    case DiagramElement.AxisValueCaption:
                    case DiagramElement.AxisSecondaryCaption:
                    case DiagramElement.AxisValue2Caption:
                        return XML_ELEMENT_AXISCAPTIONS;
                    case DiagramElement.DiagramLabels:
                        return XML_ELEMENT_DIAGRAMLABELS;
                    case DiagramElement.Serie:
                        return XML_ELEMENT_SERIES;
                    case DiagramElement.PlotArea:
                        return XML_ELEMENT_PLOTAREA;
                    default:
                        return string.Empty;
                }
            }

            /// <summary>
            /// Возвращет название дочерних элементов.
            /// </summary>
            /// <param name="element">Element.</param>
            /// <returns></returns>
            private string GetChildElementName(DiagramElement element)
            {
                // Axis captions and the diagram caption both get the CaptionAnimation tag, since
                // both caption constants hold that text. They are still told apart by their parent
                // tags, AxisCaptions and DiagramCaption.
                switch (element)
                {
                    case DiagramElement.Serie:
                        return XML_ELEMENT_SERIES_ANIMATION;
                    case DiagramElement.DiagramCaption:
                        return XML_ELEMENT_DIAGRAMCAPTION_ANIMATION;
                    case DiagramElement.Axises:
                    case DiagramElement.AxisCategory:
                    case DiagramElement.AxisValue:
                    case DiagramElement.AxisSecondary:
                    case DiagramElement.AxisValue2:
                        return XML_ELEMENT_AXISES_ANIMATION;
                    case DiagramElement.AxisesHeaders:
                    case DiagramElement.AxisCategoryHeaders:
                    case DiagramElement.AxisValueHeaders:
                    case DiagramElement.AxisSecondaryHeaders:
                    case DiagramElement.AxisValue2Headers:
                        return XML_ELEMENT_AXISHEADERS_ANIMATION;
                    case DiagramElement.AxisesLabels:
                    case DiagramElement.AxisCategoryLabels:
                    case DiagramElement.AxisValueLabels:
                    case DiagramElement.AxisSecondaryLabels:
                    case DiagramElement.AxisValue2Labels:
                        return XML_ELEMENT_LABELS_ANIMATION;
                    case DiagramElement.Legend:
                        return XML_ELEMENT_LEGEND_ANIMATION;
                    case DiagramElement.AxisCaptions:
                    case DiagramElement.AxisCategoryCaption:
                    case DiagramElement.AxisValueCaption:
                    case DiagramElement.AxisSecondaryCaption:
                    case DiagramElement.AxisValue2Caption:
                        return XML_ELEMENT_DIAGRAMCAPTION_ANIMATION;
                    case DiagramElement.DiagramLabels:
                        return XML_ELEMENT_DIAGRAMLABELS_ANIMATION;
                    case DiagramElement.PlotArea:
                        return XML_ELEMENT_PLOTAREA_ANIMATION;
                    default:
                        return string.Empty;
                }
            }

            // Public Methods (2) 

            /// <summary>
            /// Добавляет анимацию в группу.
            /// </summary>
            /// <param name="content">Анимация.</param>
            public void Add(XmlContent content)
            {
                m_Contents.Add(content);
            }

            /// <summary>
            /// Возвращает xml группу анимаций.
            /// </summary>
            /// <returns></returns>
            public XElement GetXml()
            {
                // Writes Animations with For and Apply only when those are non-empty, then one
                // child per item in the order the items were added. For example, a group for
                // series 2 with two items yields Animations For="2" holding two SeriesAnimation
                // elements.
                var animations = new XElement(XML_ELEMENT_ANIMATIONS);
                if (!string.IsNullOrEmpty(ForValue))
                {
                    animations.Add(new XAttribute(XML_ATTRIBUTE_FOR, ForValue));
                }

                if(!string.IsNullOrEmpty(Apply))
                {
                    animations.Add(new XAttribute(XML_ATTRIBUTE_APPLY, Apply));
                }

                XElement child = null;
                foreach (var item in m_Contents)
                {
                    // Type is the ToString text of the animation value, while BeginTime and
                    // Duration are handed to XAttribute, which turns them into attribute text.
                    child = new XElement(ChildName,
                             new XAttribute("Type", item.Animation.ToString()),
                             new XAttribute("BeginTime", item.BeginTime),
                             new XAttribute("Duration", item.Duration));
                    animations.Add(child);
                }
                return animations;
            }

            #endregion Methods
        }

        #endregion Nested Classes
    }
}
