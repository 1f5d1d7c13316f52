/*
 * Checks the settings XML that XmlAnimationsConstructor writes. Rows are grouped under one root
 * element per settings element, and each row becomes an Animations element with its For and Apply
 * attributes. Each written group must parse back, through SettingsElements and
 * AnimationsHelper.GetDiagramElement, to the element that was added.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Dorlalix.P5.Silverlight.ChartAnimationEditor.Animations;
using Dorlalix.P5.Silverlight.ChartAnimationEditor.Xml;
using Dorlalix.P5.Silverlight.Controls;
using Dorlalix.P5.Silverlight.Controls.ChartAnimationEditor;
using Xunit;

namespace ChartAnimationEditor.Tests
{
	public class SettingsXmlTests
	{
		/// <summary>
		/// A 500 ms Appearance row with no apply mode and series index 0, so only the element and
		/// the start time vary from row to row.
		/// </summary>
		private static XmlContent Row(DiagramElement element, double begin)
		{
			return new XmlContent(ChartEffectAnimation.Appearance, element, begin, 500, null,
				new SerieElement { Index = 0 });
		}

		[Fact]
		public void GetXml_GroupsRowsUnderTheirParentElements()
		{
			var constructor = new XmlAnimationsConstructor();
			// Index -1 with DiagramElement.Series is written as For="*" with Apply="EachOne"; the
			// single series with index 2 below is written as For="2" with no Apply.
			constructor.Add(new XmlContent(ChartEffectAnimation.GrowingTop, DiagramElement.Series, 0, 1000,
				ChartEffectSeriesAnimationApply.EachOne, new SerieElement { Index = -1 }));
			constructor.Add(new XmlContent(ChartEffectAnimation.MovingLeft, DiagramElement.Serie, 500, 1500,
				null, new SerieElement { Index = 2 }));
			// The two label rows share one Labels group and are told apart by For="category" and
			// For="value"; the legend row gets an Animations element with no For.
			constructor.Add(Row(DiagramElement.AxisCategoryLabels, 1000));
			constructor.Add(Row(DiagramElement.AxisValueLabels, 1300));
			constructor.Add(Row(DiagramElement.Legend, 2000));

			var expected = XElement.Parse(@"<silverlight ParseXmlNode=""false"">
				<Series>
					<Animations For=""*"" Apply=""EachOne""><SeriesAnimation Type=""GrowingTop"" BeginTime=""0"" Duration=""1000"" /></Animations>
					<Animations For=""2""><SeriesAnimation Type=""MovingLeft"" BeginTime=""500"" Duration=""1500"" /></Animations>
				</Series>
				<Labels>
					<Animations For=""category""><LabelAnimation Type=""Appearance"" BeginTime=""1000"" Duration=""500"" /></Animations>
					<Animations For=""value""><LabelAnimation Type=""Appearance"" BeginTime=""1300"" Duration=""500"" /></Animations>
				</Labels>
				<Legend>
					<Animations><LegendAnimation Type=""Appearance"" BeginTime=""2000"" Duration=""500"" /></Animations>
				</Legend>
			</silverlight>");
			// Both sides go through XElement.Parse and ToString, so whitespace in the literal does
			// not matter, but the order and names of elements and attributes do.
			Assert.Equal(expected.ToString(), XElement.Parse(constructor.GetXml()).ToString());
		}

		[Fact]
		public void WrittenGroups_LoadBackAsTheElementsThatWereWritten()
		{
			// The names that Editor.ParseSettings switches on, for each element that GetXml writes.
			var editorNames = new[]
			{
				Tuple.Create("Series", SettingsElements.Animations),
				Tuple.Create("Labels", SettingsElements.LabelAnimations),
				Tuple.Create("Axises", SettingsElements.AxisesAnimations),
				Tuple.Create("AxisHeaders", SettingsElements.AxisHeaderAnimations),
				Tuple.Create("AxisCaptions", SettingsElements.AxisCaptionAnimations),
				Tuple.Create("Legend", SettingsElements.LegendAnimations),
				Tuple.Create("DiagramCaption", SettingsElements.DiagramCaptionAnimations),
				Tuple.Create("DiagramLabels", SettingsElements.SeriesLabelAnimations),
				Tuple.Create("PlotArea", SettingsElements.PlotAreaAnimations),
			};
			// One element per group, in the order GetXml writes the groups; AxisValue2 and
			// AxisSecondaryHeaders check that the exact axis survives the trip through For.
			var written = new[]
			{
				DiagramElement.Serie, DiagramElement.AxisCategoryLabels, DiagramElement.AxisValue2,
				DiagramElement.AxisSecondaryHeaders, DiagramElement.AxisCaptions, DiagramElement.Legend,
				DiagramElement.DiagramCaption, DiagramElement.DiagramLabels, DiagramElement.PlotArea
			};
			var constructor = new XmlAnimationsConstructor();
			foreach (var element in written)
				constructor.Add(Row(element, 0));

			var groups = XDocument.Parse(constructor.GetXml()).Root.Elements().ToList();
			// Group names are compared in order, so a change to the order of groups in GetXml
			// fails here.
			Assert.Equal(editorNames.Select(x => x.Item1), groups.Select(x => x.Name.LocalName));
			for (int i = 0; i < groups.Count; i++)
			{
				// Parsing ignores case, and aliases share one value, so "Labels" parses to the
				// same value as LabelAnimations and AxisValue.
				var parsed = (SettingsElements)Enum.Parse(typeof(SettingsElements), groups[i].Name.LocalName, true);
				Assert.Equal(editorNames[i].Item2, parsed);
				// A group with no For, such as Legend, passes null to GetDiagramElement.
				var forAttribute = groups[i].Element("Animations").Attribute("For");
				Assert.Equal(written[i], AnimationsHelper.GetDiagramElement(parsed,
					forAttribute == null ? null : forAttribute.Value));
			}

			// A For that names no axis stands for all axes.
			Assert.Equal(DiagramElement.AxisesLabels, AnimationsHelper.GetDiagramElement(SettingsElements.LabelAnimations, "depth"));
			Assert.Equal(DiagramElement.Axises, AnimationsHelper.GetDiagramElement(SettingsElements.AxisesAnimations, "depth"));
		}
	}
}
