using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;

namespace Dorlalix.P5.Silverlight.Controls.ChartAnimationEditor
{
    /// <summary>
    /// Базовая кнопка для Play/Stop графика, в зависимости от состояния ContentImage и TextContent устанавливаются
    /// на соответвующие пременные
    /// </summary>
    public class PlayStopButton : Button
    {
        /// <summary>
        /// Built once in the constructor and reused, so every state switch only swaps Content
        /// between these two instances.
        /// </summary>
        private Image m_PlayImage = null;
        private Image m_StopImage = null;

        /// <summary>
        /// Получение/Установка состояния 
        /// </summary>
        public PlayStopState State
        {
            get { return (PlayStopState)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        /// <summary>
        /// Dependency property для свойства State
        /// </summary>
        public static DependencyProperty StateProperty =
            DependencyProperty.Register(
            "State",
            typeof(PlayStopState),
            typeof(PlayStopButton),
            new PropertyMetadata(PlayStopState.Play, OnStateChanged));

        /// <summary>
        /// Runs when State changes, and through OnTextChanged when PlayText or StopText changes.
        /// </summary>
        private static void OnStateChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as PlayStopButton).ChangeState((PlayStopState)args.NewValue);
        }

        /// <summary>
        /// Shows the new PlayText or StopText at once when it belongs to the current state.
        /// </summary>
        private static void OnTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as PlayStopButton).ChangeState((sender as PlayStopButton).State);
        }

        /// <summary>
        /// The images follow PlaySource and StopSource however they are set. A null Uri makes the
        /// BitmapImage constructor throw.
        /// </summary>
        private static void OnSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var image = args.Property == PlaySourceProperty ? (sender as PlayStopButton).m_PlayImage : (sender as PlayStopButton).m_StopImage;
            image.Source = new BitmapImage((Uri)args.NewValue);
        }

        /// <summary>
        /// Получение/Установка картинки, которая отображается в состоянии Play
        /// </summary>
        public Uri PlaySource 
        {
            get { return (Uri)GetValue(PlaySourceProperty); }
            set 
            { 
                SetValue(PlaySourceProperty, value);
            }
        }

        /// <summary>
        /// Dependency property для свойства PlaySource
        /// </summary>
        public static DependencyProperty PlaySourceProperty =
            DependencyProperty.Register(
            "PlaySource", 
            typeof(Uri), 
            typeof(PlayStopButton), 
            new PropertyMetadata(null, OnSourceChanged)); 
        
        /// <summary>
        /// Получение/Установка картинки, которая отображается в состоянии Stop
        /// </summary>
        public Uri StopSource 
        {
            get { return (Uri)GetValue(StopSourceProperty); }
            set 
            { 
                SetValue(StopSourceProperty, value);
            }
        }

        public static DependencyProperty StopSourceProperty =
            DependencyProperty.Register(
            "StopSource",
            typeof(Uri),
            typeof(PlayStopButton),
            new PropertyMetadata(null, OnSourceChanged));

        /// <summary>
        /// Получение/Установка подсказки
        /// </summary>
        public string PlayText 
        {
            get { return (string)GetValue(PlayTextProperty); }
            set { SetValue(PlayTextProperty, value); }
        }

        /// <summary>
        /// Dependency property для свойства PlayText
        /// </summary>
        public static DependencyProperty PlayTextProperty =
            DependencyProperty.Register(
            "PlayText", 
            typeof(string), 
            typeof(PlayStopButton), 
            new PropertyMetadata(string.Empty, OnTextChanged));

        /// <summary>
        /// Получение/Установка подсказки
        /// </summary>
        public string StopText 
        {
            get { return (string)GetValue(StopTextProperty); }
            set { SetValue(StopTextProperty, value); }
        }

        /// <summary>
        /// Dependency property для свойства StopText
        /// </summary>
        public static DependencyProperty StopTextProperty =
            DependencyProperty.Register(
            "StopText",
            typeof(string),
            typeof(PlayStopButton),
            new PropertyMetadata(string.Empty, OnTextChanged));

        /// <summary>
        /// Событие, возникающее при нажатии на кнопку в состоянии Play
        /// </summary>
        public event EventHandler PlayClick;

        /// <summary>
        /// Событие, возникающее при нажатии на кнопку в состоянии Stop
        /// </summary>
        public event EventHandler StopClick;

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public PlayStopButton()
        {
            // Both images exist before any PlaySource/StopSource value arrives; OnSourceChanged
            // writes to them.
            m_PlayImage = new Image() { Stretch = Stretch.Fill };
            m_StopImage = new Image() { Stretch = Stretch.Fill };
            Content = m_PlayImage;
            // The event raised depends on State at click time; the handler never changes State, so
            // toggling is left to subscribers.
            Click += delegate(object o, RoutedEventArgs e)
            {
                if (State == PlayStopState.Play && PlayClick != null) PlayClick(this, e);
                else if (State == PlayStopState.Stop && StopClick != null) StopClick(this, e);
            };
            // A ContentControl is installed as the tooltip so ChangeState can cast it back and
            // replace only its Content.
            ToolTipService.SetToolTip(this, new ContentControl());
        }

        /// <summary>
        /// Play shows the play image and PlayText; any other value shows the stop image and
        /// StopText. The text is copied at switch time and again when PlayText/StopText change.
        /// </summary>
        private void ChangeState(PlayStopState state)
        {
            if (state == PlayStopState.Play)
            {
                Content = m_PlayImage;
                ((ContentControl)ToolTipService.GetToolTip(this)).Content = PlayText;
            }
            else
            {
                Content = m_StopImage;
                ((ContentControl)ToolTipService.GetToolTip(this)).Content = StopText;
            }
        }

        /// <summary>
        /// Обработчик нажатия на кнопку
        /// </summary>
        private void PlayClickHandler(object o, RoutedEventArgs e)
        {
            // Same logic as the Click delegate in the constructor; this handler is never
            // subscribed there.
            if (State == PlayStopState.Play && PlayClick != null) PlayClick(this, e);
            else if (State == PlayStopState.Stop && StopClick != null) StopClick(this, e);
        }
    }
}
