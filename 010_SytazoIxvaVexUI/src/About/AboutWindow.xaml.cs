using System.Windows;
using Sytazo.Composition;
using Sytazo.IxvaVex.Foundation.Update;
using Sytazo.Windows.Localization;

namespace Sytazo.IxvaVex.UI.About
{
	/// <summary>
	/// AboutWindow.xaml 的交互逻辑
	/// </summary>
	public partial class AboutWindow : Window
	{
		public AboutWindow()
		{
			InitializeComponent();
			// The update state comes from the updater's view model, the same one the About button
			// of the connection window shows.
			DataContext = Container.Current.Get<IUpdateViewModel>();
			ProductTextBlock.Text = SIA.AppInfo.ProductName;
			VersionTextBlock.Text = "版本 " + SIA.AppInfo.Version;
			CopyrightTextBlock.Text = Lang.Get("Lang.App.Copyright");
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
