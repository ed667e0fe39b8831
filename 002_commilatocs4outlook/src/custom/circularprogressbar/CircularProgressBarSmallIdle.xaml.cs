/*
 * Spinning busy clock. Its rotation storyboard is taken from the control's resources and aimed at
 * the arc. The clock is registered with ControllerSyncAnimation while the control is loaded, so
 * every clock on screen shares one rhythm.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using com.milato.cs4outlook.controllers;

namespace com.milato.cs4outlook.custom.circularprogressbar
{
    /// <summary>
    /// Small spinning clock shown while an item is busy; all shown clocks turn in step through
    /// ControllerSyncAnimation.
    /// </summary>
    public partial class CircularProgressBarSmallIdle : UserControl
    {
        public Storyboard StoryBoardRotation { get; }

        public CircularProgressBarSmallIdle()
        {
            InitializeComponent();
            StoryBoardRotation = (Storyboard)Resources["StoryBoardRotation"];
            Storyboard.SetTarget(StoryBoardRotation, arc);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ControllerSyncAnimation.AddNewAnimationSync(this);
        }

        /// <summary>
        /// Unregistering on unload stops the controller from keeping a clock that is no longer
        /// shown.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            ControllerSyncAnimation.RemoveNewAnimationSync(this);
        }
    }
}
