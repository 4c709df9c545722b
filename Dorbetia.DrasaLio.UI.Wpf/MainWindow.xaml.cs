using MvvmCross.Platforms.Wpf.Views;

namespace Dorbetia.DrasaLio.UI.Wpf
{
	/// <summary>
	/// The program's window: the root that the view presenter fills with the main view.
	/// </summary>
	public partial class MainWindow : MvxWindow
	{
		public MainWindow()
		{
			InitializeComponent();
		}
	}
}
