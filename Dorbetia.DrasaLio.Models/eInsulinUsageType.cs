namespace Dorbetia.DrasaLio.Models
{
	/// <summary>
	/// Converts between eInsulinUsageType and its stored integer value.
	/// </summary>
	public static class cInsulinUsageTypeExtension
	{
		/// <summary>
		/// Parses the eInsulinUsageType.
		/// </summary>
		/// <param name="peSelf">PE self.</param>
		/// <returns>parsed type as int</returns>
		public static int AsInt(eInsulinUsageType peSelf)
		{
			return (int)peSelf;
		}

		/// <summary>
		/// Parses the int as type.
		/// </summary>
		/// <param name="piSelf">PE self.</param>
		/// <returns>parsed type as <see cref="eInsulinUsageType"/></returns>
		public static eInsulinUsageType AsInsulinTypeEnum(int piSelf)
		{
			// The cast performs no range check; an integer outside 0 to 3 yields an undefined enum
			// value rather than an exception.
			return (eInsulinUsageType)piSelf;
		}
	}

	  /// <summary>
	  /// The numeric values are relied on by AsInt and AsInsulinTypeEnum, so existing numbers must
	  /// not be changed.
	  /// </summary>
	  public enum eInsulinUsageType
	{
		NotSet = 0,
		Bolus = 1,
		Basal = 2,
		Other = 3
	}
}
