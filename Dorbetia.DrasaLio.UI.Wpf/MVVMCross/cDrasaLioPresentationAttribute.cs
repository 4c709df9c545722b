using MvvmCross.Platforms.Wpf.Presenters.Attributes;
namespace Dorbetia.DrasaLio.UI.Wpf.MVVMCross
{
	/// <summary>
	/// The presentation attribute for views shown inside the drasalio content control.
	/// </summary>
	public sealed class cDrasaLioPresentationAttribute : MvxContentPresentationAttribute
	{				
	}
}
