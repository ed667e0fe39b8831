/*
 * Keeps a shared list of small idle progress indicators so their rotation storyboards can be
 * restarted together. Adding an indicator restarts every visible one in the list. Removing one
 * only takes it out of the list and does not stop its storyboard.
 */
using System.Collections.Generic;
using com.milato.cs4outlook.custom.circularprogressbar;

namespace com.milato.cs4outlook.controllers
{
    internal class ControllerSyncAnimation
    {

        private static List<CircularProgressBarSmallIdle> _listOfBusyClocks;

        static ControllerSyncAnimation()
        {
            _listOfBusyClocks = new List<CircularProgressBarSmallIdle>();
        }

        public static void AddNewAnimationSync(CircularProgressBarSmallIdle circProgBarSmallIdle)
        {
            _listOfBusyClocks.Add(circProgBarSmallIdle);
            RunAnimations();
        }

        public static void RemoveNewAnimationSync(CircularProgressBarSmallIdle circProgBarSmallIdle)
        {
            _listOfBusyClocks.Remove(circProgBarSmallIdle);
        }


        public static void RunAnimations()
        {
            foreach (var item in _listOfBusyClocks)
                if (item.IsVisible)
                    item.StoryBoardRotation.Begin();
        }
    }
}
