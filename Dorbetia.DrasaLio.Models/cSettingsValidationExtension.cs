namespace Dorbetia.DrasaLio.Models
{
	/// <summary>
	/// Validation extension methods for <see cref="cSettings"/>.
	/// </summary>
	public static class cSettingsValidationExtension
	{
		/// <summary>
		/// Returns if this instance all Arguments values are valid.
		/// </summary>
		public static bool AllValuesSet(this cSettings poSelf)
		{
			// Every check must pass; a null settings object fails the first check, because each
			// check tolerates null through the null-conditional.
			return poSelf.IsLoggingLevelSet()
				&& poSelf.IsSmartPixDataLocationSet()
				&& poSelf.IsSmartPixLocationSet()
				&& poSelf.IsUpdateInfoURLSet()
				&& poSelf.IsUserLanguageSet()
				&& poSelf.IsDNSNameSet();
		}

		/// <summary>
		/// Returns if the <see cref="cSettings.LoggingLevel"/> is set.
		/// </summary>
		public static bool IsLoggingLevelSet(this cSettings poSelf)
		{
			// Whitespace-only values count as not set.
			return !string.IsNullOrWhiteSpace(poSelf?.LoggingLevel);
		}

		/// <summary>
		/// Returns if the <see cref="cSettings.SmartPixDataLocation"/> is set.
		/// </summary>
		public static bool IsSmartPixDataLocationSet(this cSettings poSelf)
		{
			return !string.IsNullOrWhiteSpace(poSelf?.SmartPixDataLocation);
		}

		/// <summary>
		/// Returns if the <see cref="cSettings.SmartPixLocation"/> is set.
		/// </summary>
		public static bool IsSmartPixLocationSet(this cSettings poSelf)
		{
			return !string.IsNullOrWhiteSpace(poSelf?.SmartPixLocation);
		}

		/// <summary>
		/// Returns if the <see cref="cSettings.UpdateInfoURL"/> is set.
		/// </summary>
		public static bool IsUpdateInfoURLSet(this cSettings poSelf)
		{
			// The URL is checked through its string form, so a null URL and an empty string form
			// both count as not set.
			return !string.IsNullOrWhiteSpace(poSelf?.UpdateInfoURL?.ToString());
		}

		/// <summary>
		/// Returns if the <see cref="cSettings.UserLanguage"/> is set.
		/// </summary>
		public static bool IsUserLanguageSet(this cSettings poSelf)
		{
			return !string.IsNullOrWhiteSpace(poSelf?.UserLanguage);
		}
		/// <summary>
		/// Returns if the <see cref="cSettings.DNSName"/> is set.
		/// </summary>
		public static bool IsDNSNameSet(this cSettings poSelf)
		{
			return !string.IsNullOrWhiteSpace(poSelf?.DNSName);
		}
	}
}
