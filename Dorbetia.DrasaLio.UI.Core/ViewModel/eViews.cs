namespace Dorbetia.DrasaLio.UI.Core.ViewModel
{
    /// <summary>
    /// The views shown inside the main view.
    /// </summary>
    public enum eViews
    {
        Status,
        Settings,
        About
    }
}
