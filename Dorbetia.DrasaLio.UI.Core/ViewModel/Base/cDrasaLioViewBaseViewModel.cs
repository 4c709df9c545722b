using MvvmCross.ViewModels;

namespace Dorbetia.DrasaLio.UI.Core.ViewModel.Base
{
    /// <summary>
    /// The base of the view models shown in the program's window.
    /// </summary>
    public abstract class cDrasaLioViewBaseViewModel : MvxViewModel
    {
    }
}
