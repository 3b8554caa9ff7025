using System.Windows;

namespace Sytazo.IxvaVex.UI.Connection
{
	/// <summary>
	/// Tells how to connect a phone to this PC.
	/// </summary>
	public partial class TutorialWindow : Window
	{
		public TutorialWindow()
		{
			InitializeComponent();
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
