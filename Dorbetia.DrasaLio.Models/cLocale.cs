using System.Globalization;

namespace Dorbetia.DrasaLio.Models
{
    /// <summary>
    /// Wraps a CultureInfo with the names shown for a language choice; a null culture leaves every
    /// property null.
    /// </summary>
    public class cLocale
    {
        #region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="cLocale"/> class.
		/// </summary>
		/// <param name="poCountry">CultureInfo is used for creating <see cref="cLocale"/> object.</param>
		public cLocale(CultureInfo poCountry)
        {
            if (poCountry != null)
            {
                // Uses the parent culture's native name, so "de-DE" is shown as the neutral
                // language name rather than the regional one.
                DisplayName = poCountry.Parent.NativeName;
                LanguageName = poCountry.Name;
                IsoTwoLetterLanguageName = poCountry.TwoLetterISOLanguageName;
                CultureInfo = poCountry;
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the culture info.
        /// </summary>
        public CultureInfo CultureInfo { get; internal set; }

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the name of the language.
        /// </summary>
        public string LanguageName { get; set; }

        /// <summary>
        /// Gets or sets the ISO two-letter language name string.
        /// </summary>
        public string IsoTwoLetterLanguageName { get; set; }

        #endregion
    }
}
