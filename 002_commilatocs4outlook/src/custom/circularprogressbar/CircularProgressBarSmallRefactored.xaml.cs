using System.Windows.Controls;
using System.Windows.Media;

namespace com.milato.cs4outlook.custom.circularprogressbar
{
    /// <summary>
    /// Small state circle beside an input; SetState shows the state it is given.
    /// </summary>
    public partial class CircularProgressBarSmallRefactored : UserControl
    {
        public enum CircleProgressBarStates
        {
            Neutral
        }

        public CircularProgressBarSmallRefactored()
        {
            InitializeComponent();
        }

        public void SetState(CircleProgressBarStates state)
        {
            if (state == CircleProgressBarStates.Neutral)
                circle.Stroke = Brushes.Gray;
        }
    }
}
