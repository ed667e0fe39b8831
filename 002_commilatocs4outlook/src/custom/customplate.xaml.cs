using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace com.milato.cs4outlook.custom
{
     internal class InputEventDelayTimer
    {
        System.Windows.Threading.DispatcherTimer _dispatcherTimer;
        System.Action _callback;

        public InputEventDelayTimer(System.Action TimerDelayCallback, int delay = 2000)
        {
            _callback = TimerDelayCallback;  
            _dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
            // Delay is in milliseconds: the default 2000 means two seconds.
            _dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, delay);
            _dispatcherTimer.Tick += DisptcherTimerTick;
        }

        public void RestartInputEventDelayTimer()
        {
            // Stopping before starting resets the interval, so the callback fires only after a
            // full delay with no further restart calls.
            _dispatcherTimer.Stop();
            _dispatcherTimer.Start();
        }

        private void DisptcherTimerTick(object sender, EventArgs e)
        {
            // DispatcherTimer repeats by default; stopping here makes it fire once per burst of
            // input.
            _dispatcherTimer.Stop();
            _callback();
        }
    }

    [System.Windows.Markup.ContentProperty("Children")]
    public partial class CustomPlate : UserControl
    {
        public Brush CustomBackGround { get; set; }
        public Brush CustomBorder { get; set; }

        public CustomPlate() {
            // The plate's look (customplate.xaml: one grid) is built here: the markup compiler
            // forbids x:Name on content given to a control whose own look is compiled XAML (MC3093),
            // and the views name what they put in the plate.
            Grid PanelContent = new Grid();
            Content = PanelContent;
            this.DataContext = this;
            // Points Children at the inner grid's collection, so content placed in the plate lands
            // in PanelContent.
            this.Children = PanelContent.Children;
            CustomBackGround=(System.Windows.Media.SolidColorBrush)(new System.Windows.Media.BrushConverter().ConvertFrom("#f5f6f7"));
            CustomBorder = (System.Windows.Media.SolidColorBrush)(new System.Windows.Media.BrushConverter().ConvertFrom("#d9d9d9"));
        }

        public UIElementCollection Children
        {
            get { return (UIElementCollection)GetValue(ChildrenProperty.DependencyProperty); }
            private set { SetValue(ChildrenProperty, value); }
        }

        public static readonly DependencyPropertyKey ChildrenProperty =
           DependencyProperty.RegisterAttachedReadOnly("Children",
                                                       typeof(UIElementCollection),
                                                       typeof(CustomPlate),
                                                       new PropertyMetadata());
    }
}
