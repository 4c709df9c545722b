using Dorbetia.DrasaLio.UI.Wpf.MVVMCross;

namespace Dorbetia.DrasaLio.UI.Wpf.Views
{
	/// <summary>
	/// The status view: pad and pen connection, serial number, reading, and a forced readout.
	/// </summary>
	public partial class cStatusView : cDrasaLioView
	{
		public cStatusView()
		{
			InitializeComponent();
		}
	}
}
