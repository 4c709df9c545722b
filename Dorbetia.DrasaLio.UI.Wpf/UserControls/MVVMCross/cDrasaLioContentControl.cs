using System.Windows.Controls;

namespace Dorbetia.DrasaLio.UI.Wpf.UserControls.MVVMCross
{
	/// <summary>
	/// The one place in the main view where cDrasaLioViewPresenter shows the status, settings and
	/// about views.
	/// </summary>
	public class cDrasaLioContentControl : ContentControl
	{
	}
}
