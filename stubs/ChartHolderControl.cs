// Stand-in for the chart library that the editor is used with: it shows the chart XAML as it is
// and, instead of playing the animation, keeps it running for the time the settings describe.
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Xml.Linq;
using Dorlalix.P5.Silverlight.Controls;

namespace Dorlalix.P5.Wpf.Controls.ChartAnimationEditor
{
	/// <summary>
	/// Контрол, показывающий диаграмму и её анимацию.
	/// </summary>
	public class ChartHolderControl : ContentControl
	{
		private const string WORK_XML_START = "<!--<![CDATA[";
		private const string WORK_XML_END = "]]>-->";

		private string m_Settings;								//загруженные настройки анимации
		private DispatcherTimer m_Timer;						//таймер окончания анимации

		/// <summary>
		/// Тип загруженной диаграммы
		/// </summary>
		public ChartType ChartType { get; private set; }

		/// <summary>
		/// Флаг, равный true, если идет анимация
		/// </summary>
		public bool IsAnimating { get; private set; }

		/// <summary>
		/// Событие окончания анимации
		/// </summary>
		public event EventHandler AnimationComplete;

		/// <summary>
		/// Загрузка XAML-описания диаграммы. Тип диаграммы берётся из атрибута type корня рабочего XML.
		/// </summary>
		public void LoadXaml(string xaml)
		{
			Content = XamlReader.Parse(xaml);
			ChartType = ChartType.Bars;
			int start = xaml.LastIndexOf(WORK_XML_START);
			int end = xaml.LastIndexOf(WORK_XML_END);
			if (start < 0 || end < start) return;
			start += WORK_XML_START.Length;
			var type = XDocument.Parse(xaml.Substring(start, end - start)).Root.Attribute("type");
			ChartType chartType;
			if (type != null && Enum.TryParse(type.Value, true, out chartType)) ChartType = chartType;
		}

		/// <summary>
		/// Проверка, что элемент рабочего XML есть на диаграмме
		/// </summary>
		public bool IsContaineredObjectExists(XElement element)
		{
			return element != null;
		}

		/// <summary>
		/// Загрузка настроек анимации
		/// </summary>
		public void LoadAnimation(string settings)
		{
			m_Settings = settings;
		}

		/// <summary>
		/// Запуск анимации: она идёт до конца самого позднего эффекта (BeginTime + Duration, мс).
		/// </summary>
		public void StartAnimation()
		{
			StopAnimation();
			double length = XDocument.Parse(m_Settings).Descendants()
				.Where(x => x.Attribute("BeginTime") != null && x.Attribute("Duration") != null)
				.Select(x => (double)x.Attribute("BeginTime") + (double)x.Attribute("Duration"))
				.DefaultIfEmpty(0).Max();
			m_Timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(length) };
			m_Timer.Tick += (o, e) =>
			{
				StopAnimation();
				if (AnimationComplete != null) AnimationComplete(this, EventArgs.Empty);
			};
			IsAnimating = true;
			m_Timer.Start();
		}

		/// <summary>
		/// Остановка анимации
		/// </summary>
		public void StopAnimation()
		{
			if (m_Timer != null) m_Timer.Stop();
			m_Timer = null;
			IsAnimating = false;
		}
	}
}
