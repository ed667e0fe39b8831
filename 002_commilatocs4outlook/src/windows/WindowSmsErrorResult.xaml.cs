/*
 * Shows a list of SMS error results in a window with a translated title; its button closes the
 * window.
 */
using System.Collections.Generic;
using System.Windows;
using com.milato.cs4outlook.models.sms.dataobjects;
using Tomers.WPF.Localization;

namespace com.milato.cs4outlook.windows
{
	public partial class WindowSmsErrorResult : Window
	{
		public WindowSmsErrorResult(List<SmsErrorResultObj> result)
		{
			InitializeComponent();
			// The list becomes the binding source for the XAML.
			DataContext = result;
			Title = LanguageDictionary.Current.Translate<string>("SmsErrorResultTitle", "Text");
		}

		private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
