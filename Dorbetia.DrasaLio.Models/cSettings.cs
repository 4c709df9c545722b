/*
 * Holds application settings as an object that bindings can watch. Only SmartPixLocation and
 * DeleteTransferFilesEnabled raise PropertyChanged when set, through OnPropertyChanged. The other
 * auto-properties change without notice.
 */
using System;
using System.ComponentModel;

namespace Dorbetia.DrasaLio.Models
{
    public class cSettings : INotifyPropertyChanged
    {
        private string mtSmartPixLocation;
        /// <summary>
        /// Nullable, so null is a third possible state besides true and false.
        /// </summary>
        private bool? mbDeleteTransferFilesEnabled;

        public string SmartPixLocation 
        {
            get
            {
                return mtSmartPixLocation;
            }
            set
            {
                mtSmartPixLocation = value;
                // Raised on every assignment, even when the value is unchanged, because no
                // comparison is made first.
                this.OnPropertyChanged("SmartPixLocation");
            }
        }
        public string SmartPixDataLocation { get; set; }

        public string UserLanguage { get; set; }

        public bool? DeleteTransferFilesEnabled
        {
            get
            {
                return mbDeleteTransferFilesEnabled;
            }
            set
            {
                mbDeleteTransferFilesEnabled = value;
                this.OnPropertyChanged("DeleteTransferFilesEnabled");
            }
        }

        public string LoggingLevel { get; set; }

        public Uri UpdateInfoURL { get; set; }

        public Boolean IsSavedByUser { get; set; }

        public String DNSName { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string ptProperty)
        {
            // The null-conditional call does nothing when no handler is subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(ptProperty));
        }
    }
}
