using System.ComponentModel;

namespace Dorbetia.DrasaLio.UI.Core.Localization
{
    public class cLocalizedStrings : INotifyPropertyChanged
    {
        private static cLocalizedStrings moInstance;
        public static cLocalizedStrings Instance
        {
            get
            {
                if (moInstance == null)
                {
                    return moInstance = new cLocalizedStrings();
                }
                else
                {
                    return moInstance;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        DrasaLioTranslation moLocalizedStringResources = new DrasaLioTranslation();

        public DrasaLioTranslation DrasaLioTranslation
        {
            get
            {
                // Always returns the same object, so screens pick up a new language only when
                // OnLanguageChanged raises the event.
                return moLocalizedStringResources;
            }
        }

        public void OnLanguageChanged()
        {
            // This name must match the DrasaLioTranslation property exactly, since bindings re-read
            // that property on this event; after a rename, screens would no longer refresh their
            // text.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DrasaLioTranslation"));
        }
    }
}
