using Dorbetia.DrasaLio.UI.Wpf.MVVMCross;

namespace Dorbetia.DrasaLio.UI.Wpf.Views
{
	/// <summary>
	/// The about view: the program version.
	/// </summary>
	public partial class cAboutView : cDrasaLioView
	{
		public cAboutView()
		{
			InitializeComponent();
		}
	}
}
