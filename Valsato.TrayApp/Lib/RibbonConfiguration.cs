/*
 * Exposes the ribbon's minimized state as a bindable property kept in the shared global
 * configuration under the "ribbon" section, and raises PropertyChanged after each write so bound
 * views refresh.
 */
using System;
using System.ComponentModel;
using Valsato.Core.Configuration;

namespace Valsato.TrayApp.Lib
{
    public class RibbonConfiguration: INotifyPropertyChanged
    {
        protected GlobalConfiguration Config { get; private set; }

        public RibbonConfiguration(GlobalConfiguration config)
        {
            // Rejects a null configuration at construction, because every property reads and
            // writes through it.
            if (config == null)
            {
                throw new ArgumentNullException("config", "config is null.");
            }
            Config = config;
        }

        public bool IsMinimized
        {
            get { return Config.GetParameterValue("ribbon", "IsMinimized", true); }
            set
            {
                Config.SetParameterValue("ribbon", "IsMinimized", value);
                // Raised after storing, so listeners that read IsMinimized get the new value.
                OnPropertyChanged("IsMinimized");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
