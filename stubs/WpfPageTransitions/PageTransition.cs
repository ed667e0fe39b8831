// Stand-in for the WpfPageTransitions control: a host for one page at a time; ShowPage puts the
// given page in place of the shown one (without the animation).
using System.Windows.Controls;

namespace WpfPageTransitions
{
    public class PageTransition : UserControl
    {
        public void ShowPage(UserControl newPage)
        {
            Content = newPage;
        }
    }
}
