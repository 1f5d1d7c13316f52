using System;
using System.IO;
using System.Windows;
using Dorlalix.P5.Wpf.Controls.ChartAnimationEditor;

namespace ChartAnimationEditor.Example
{
	/// <summary>
	/// Puts the editor in a window, gives it a chart and its saved animations, and writes the
	/// edited animations to the console when the window closes.
	/// </summary>
	public static class Program
	{
		[STAThread]
		public static void Main()
		{
			// The application comes first: the editor's icons are resolved against it.
			var application = new Application();
			var editor = new Editor { ClientCulture = "en-US" };
			var window = new Window { Title = "Chart animation editor", Width = 1000, Height = 700, Content = editor };
			window.Loaded += (o, e) =>
			{
				// The settings name the chart's parts, so the chart comes first.
				editor.ExportXaml = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Chart.xaml"));
				editor.ResultSettings = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Settings.xml"));
			};
			window.Closing += (o, e) => Console.WriteLine(editor.ResultSettings);
			application.Run(window);
		}
	}
}
