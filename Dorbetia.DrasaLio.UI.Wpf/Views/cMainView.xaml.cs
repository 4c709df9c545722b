using MvvmCross.Platforms.Wpf.Views;

namespace Dorbetia.DrasaLio.UI.Wpf.Views
{
	/// <summary>
	/// The main view: the navigation and window buttons, and the content control the other views are shown in.
	/// </summary>
	public partial class cMainView : MvxWpfView
	{
		public cMainView()
		{
			InitializeComponent();
		}
	}
}
