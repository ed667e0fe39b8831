/*
 * Shows terms of use in an embedded browser that lets only its first navigation load in place;
 * each later navigation is cancelled and its address passed to the injected process starter.
 */
using System.Windows;
using System.Windows.Navigation;
using com.milato.cs4outlook.Utils;

namespace com.milato.cs4outlook.windows
{
	/// <summary>
	/// Interaction logic for WindowTermsOfUseBrowser.xaml
	/// </summary>
	public partial class WindowTermsOfUseBrowser : Window
	{
		private IProcessStarter _processStarter;
		private bool initialNavigation = true;

		public WindowTermsOfUseBrowser(IProcessStarter processStarter)
		{
			_processStarter = processStarter;
			InitializeComponent();
		}

		private void WbTermsOfUse_Navigating(object sender, NavigatingCancelEventArgs e)
		{
			// The first navigation clears the flag and proceeds, so every later link click takes
			// the cancel path.
			if (initialNavigation)
			{
				initialNavigation = false;
				return;
			}
			e.Cancel = true;
			_processStarter.Start(e.Uri.ToString());
		}
	}
}
