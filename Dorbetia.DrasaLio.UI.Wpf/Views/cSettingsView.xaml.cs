using Dorbetia.DrasaLio.UI.Wpf.MVVMCross;

namespace Dorbetia.DrasaLio.UI.Wpf.Views
{
	/// <summary>
	/// The settings view: SmartPix location, language, deleting old transfer files, update check and save.
	/// </summary>
	public partial class cSettingsView : cDrasaLioView
	{
		public cSettingsView()
		{
			InitializeComponent();
		}
	}
}
