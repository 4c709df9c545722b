using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
namespace Dorbetia.DrasaLio.UI.Wpf.MVVMCross
{
	using MvvmCross.Presenters.Attributes;

	/// <summary>
	/// The Dorbetia.DrasaLio.UI.Wpf.MVVMCross.cDrasaLioView implementation.
	/// </summary>
	public class cDrasaLioView : MvxWpfView, IMvxOverridePresentationAttribute
	{
		/// <summary>
		/// This method is used to create a new Dorbetia.DrasaLio.UI.Wpf.MVVMCross.cDrasaLioPresentationAttribute.
		/// </summary>
		/// <param name="poRequest">The request for the view model.</param>
		/// <returns>A new <see cref="MvvmCross.Presenters.Attributes.MvxBasePresentationAttribute"/>. </returns>
		MvxBasePresentationAttribute IMvxOverridePresentationAttribute.PresentationAttribute(MvxViewModelRequest poRequest)
		{
			// Every request for this view gets this attribute, whatever attributes are on the
			// class. That routes it through the action registered in cDrasaLioViewPresenter.
			return new cDrasaLioPresentationAttribute();
		}
	}
}
