// Stand-in for MvvmCross 7.1 (text provider, ResxLocalization plugin), which the registry here does not serve.
using System.Globalization;
using System.Resources;

namespace MvvmCross.Localization
{
	public interface IMvxTextProvider
	{
		string GetText(string ptNamespaceKey, string ptTypeKey, string ptName);
	}
}

namespace MvvmCross.Plugin.ResxLocalization
{
	/// <summary>
	/// Reads texts from a resource manager in the current UI culture.
	/// </summary>
	public class MvxResxTextProvider : MvvmCross.Localization.IMvxTextProvider
	{
		private readonly ResourceManager moResourceManager;

		public MvxResxTextProvider(ResourceManager poResourceManager) => moResourceManager = poResourceManager;

		public string GetText(string ptNamespaceKey, string ptTypeKey, string ptName)
			=> moResourceManager.GetString(ptName, CultureInfo.CurrentUICulture);
	}
}
