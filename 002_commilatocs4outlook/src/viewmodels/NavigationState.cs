/*
 * Describes one navigation step: the user control to show, plus the caption and routed command for
 * the left and right buttons. Only the constructor sets these values, and it accepts nulls without
 * checking.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace com.milato.cs4outlook.viewmodels
{
    internal class NavigationState
    {
        internal UserControl Control { get; private set; }
        internal string ButtonLeft { get; private set; }
        internal RoutedCommand CommandLeft { get; private set; }
        internal string ButtonRight { get; private set; }
        internal RoutedCommand CommandRight { get; private set; }

        public NavigationState(UserControl control, string buttonLeft, RoutedCommand commandLeft, string buttonRight, RoutedCommand commandRight)
        {
            Control = control;
            ButtonLeft = buttonLeft;
            CommandLeft = commandLeft;
            ButtonRight = buttonRight;
            CommandRight = commandRight;
        }
    }
}
