/*
 * Checks that Editor.xaml and the library's resources agree. Each toggle button's Tag must parse
 * as an effect or an apply mode, and the apply buttons must sit where the editor looks for them.
 * Every button tag, tree node name and fixed key must have a non-empty string in the neutral,
 * en-US and ru-RU tables, and every button must have an icon. It also checks that Manager switches
 * its text with the applied culture.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Xml.Linq;
using Dorlalix.P5.Silverlight.ChartAnimationEditor.Animations;
using Dorlalix.P5.Silverlight.Controls;
using Dorlalix.P5.Wpf.Controls.ChartAnimationEditor;
using Xunit;
using Manager = Dorlalix.P5.Silverlight.Controls.ChartAnimationEditor.Resources.Manager;

namespace ChartAnimationEditor.Tests
{
	public class EditorResourcesTests
	{
		private static readonly XNamespace Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
		private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";
		private static readonly Assembly Library = typeof(AnimationsHelper).Assembly;
		private const string StringsName = "Dorlalix.P5.Wpf.Controls.ChartAnimationEditor.Resources.Strings";

		[Fact]
		public void EditorXaml_ButtonsAndTreeNodes_HaveTagsTextsAndIcons()
		{
			var xaml = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Editor.xaml"));
			var buttons = xaml.Descendants(Presentation + "ToggleButton").ToList();
			// Fifteen is the number of toggle buttons in Editor.xaml, so adding or removing a
			// button means changing this count.
			Assert.Equal(15, buttons.Count);
			foreach (var button in buttons)
			{
				// The handlers read the Tag with Enum.Parse and compare it with the member name.
				var tag = (string)button.Attribute("Tag");
				// Buttons wired to ToggleButton_Click carry an effect; a button with any other
				// handler is taken to carry an apply mode.
				var type = (string)button.Attribute("Click") == "ToggleButton_Click"
					? typeof(ChartEffectAnimation) : typeof(ChartEffectSeriesAnimationApply);
				// Enum.Parse with two arguments is case-sensitive and throws on an unknown name,
				// and ToString turns a numeric tag into a member name, so the tag must be the
				// exact member name.
				Assert.Equal(tag, Enum.Parse(type, tag).ToString());
			}

			// The apply buttons are found as the StackPanel inside the buttons container.
			var applySeries = xaml.Descendants(Presentation + "StackPanel").Single(x => (string)x.Attribute(Xaml + "Name") == "applySeries");
			Assert.Equal("buttonsContainer", (string)applySeries.Parent.Attribute(Xaml + "Name"));

			var keys = buttons.Select(x => (string)x.Attribute("Tag"))
				.Concat(xaml.Descendants(Presentation + "TreeViewItem").Select(x => (string)x.Attribute(Xaml + "Name")))
				.Concat(new[] { "AxisesLabels", "AxisesHeaders", "AxisCaptions", "btnPlay", "btnStop", "btnRemove" });
			// The empty suffix looks up the neutral table, so each key must also exist with no
			// culture.
			foreach (var culture in new[] { "", "en-US", "ru-RU" })
			{
				var strings = new ResourceManager(StringsName + culture, Library);
				foreach (var key in keys)
					Assert.False(string.IsNullOrEmpty(strings.GetString(key)), culture + ": " + key);
			}

			// The icons are read from the library's compiled WPF resources, whose keys are
			// lower-case paths; that is why the names are lowered below.
			var icons = new ResourceReader(Library.GetManifestResourceStream(Library.GetName().Name + ".g.resources"))
				.Cast<DictionaryEntry>().Select(x => (string)x.Key).ToList();
			foreach (var name in buttons.Select(x => (string)x.Attribute(Xaml + "Name")).Concat(new[] { "Close", "Play", "Stop" }))
				Assert.Contains("resources/icons/" + name.ToLowerInvariant() + ".png", icons);
		}

		[Fact]
		public void Manager_GivesTheTextOfTheAppliedCulture()
		{
			// Manager reads only the namespace of the editor type.
			AnimationsHelper.EditorType = typeof(TimeLineChangedHandler);
			// ApplyCulture sets Manager's static state, so each GetString call reads the culture
			// that was applied last.
			Manager.ApplyCulture("ru-RU");
			Assert.Equal("Воспроизвести", Manager.GetString("btnPlay"));
			Manager.ApplyCulture("en-US");
			Assert.Equal("Play", Manager.GetString("btnPlay"));
			// For de-DE, which is not one of the three cultures checked above, the English text is
			// expected.
			Manager.ApplyCulture("de-DE");
			Assert.Equal("Stop", Manager.GetString("btnStop"));
		}
	}
}
