using System;
using GalaSoft.MvvmLight.Messaging;
using Valsato.Core.Configuration;

namespace Valsato.TrayApp.Lib
{
    /// <summary>
    /// The WindowConfigurationBase class.
    /// </summary>
    public class WindowConfigurationBase
    {
        /// <summary>
        /// The _windowName member.
        /// </summary>
        private string _windowName;

        /// <summary>
        /// The _defaultWidth member.
        /// </summary>
        private int _defaultWidth;

        /// <summary>
        /// The _defaultHeight member.
        /// </summary>
        private int _defaultHeight;

        /// <summary>
        /// Gets the Config property.
        /// </summary>
        protected GlobalConfiguration Config { get; private set; }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="WindowConfigurationBase" /> class.
        /// </summary>
        /// <param name="config">
        /// The config.
        /// </param>
        /// <param name="windowName">
        /// The window name.
        /// </param>
        /// <param name="defaultWidth">
        /// The default width.
        /// </param>
        /// <param name="defaultHeight">
        /// The default height.
        /// </param> 
        public WindowConfigurationBase(GlobalConfiguration config, string windowName, int defaultWidth, int defaultHeight)
        {
            if (config == null)
            {
                throw new ArgumentNullException("config", "config is null.");
            }

            if (string.IsNullOrEmpty(windowName))
            {
                throw new ArgumentException("windowName is null or empty.", "windowName");
            }

            this.Config = config;
            // The prefix keeps window entries apart from other parameters; "MAIN" is stored as
            // "WINDOW_MAIN".
            this._windowName = "WINDOW_" + windowName;
            this._defaultWidth = defaultWidth;
            this._defaultHeight = defaultHeight;
        }

        /// <summary>
        /// Gets the Width property.
        /// </summary>
        public int Width
        {
            get
            {
                // Returns the default until a width has been set; setting it only changes memory,
                // written to file when the configuration is saved.
                return this.Config.GetParameterValue(this._windowName, "width", this._defaultWidth);
            }

            set
            {
                this.Config.SetParameterValue(this._windowName, "width", value);
            }
        }

        /// <summary>
        /// Gets the Height property.
        /// </summary>
        public int Height
        {
            get
            {
                return this.Config.GetParameterValue(this._windowName, "height", this._defaultHeight);
            }

            set
            {
                this.Config.SetParameterValue(this._windowName, "height", value);
            }
        }
    }
}
