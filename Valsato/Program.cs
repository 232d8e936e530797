using System;
using System.Windows.Forms;
using Valsato.Lib;
using Valsato.Core.Winform.CollectionStyle;
using Valsato.Core.Linq;

namespace Valsato
{
    /// <summary>
    /// Represents a message type
    /// </summary>
    public enum ValsatoMessage
    {
        Info,
        Error,
        Warning,
        TFS,
    }

    /// <summary>
    /// The task
    /// </summary>
    internal interface IAsyncWorkTask
    {
        /// <summary>
        /// Runs the task
        /// </summary>
        /// <param name="pool">The current pool</param>
        void Run(AsyncWorkPool pool);
        /// <summary>
        /// Triggered at the end of the task
        /// </summary>
        /// <param name="pool">The current pool</param>
        void Completed(AsyncWorkPool pool);
    }


    /// <summary>
    /// MainForm is null until Main creates it. The menu items push work to
    /// Program.MainForm.AsyncWorkPool, so they cannot be built earlier.
    /// </summary>
    static class Program
    {
        #region Private members

        /// <summary>
        /// Main window
        /// </summary>
        private static MainForm _mainForm;

        /// <summary>
        /// Check if we are running in discovery mode
        /// </summary>
        private static bool _discoveryMode;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the main window
        /// </summary>
        public static MainForm MainForm
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _mainForm; }
        }

        public static bool DiscoveryMode
        {
            get{return _discoveryMode;}
        }

        #endregion       

        #region Initialization

        private static void ItemRegistration()
        {
            //Register collection styles
            CollectionStyleManager.RegisterStyle<EmptyCollectionStyle>();
            CollectionStyleManager.RegisterStyle<RefreshDiffCollectionStyle>();
        }

        #endregion

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length != 1)
            {
                _discoveryMode = false;                
            }
            else
            {
                // Discovery mode needs exactly one argument equal to "/discovery", compared
                // case-sensitively. Any other arguments run normally.
                _discoveryMode = args[0] == "/discovery";
            }

            //Initialize the application configuration and the context
            ValsatoApplication.LoadConfiguration();
            // The configuration must be loaded first, because the context is built from it
            // together with the mode flag.
            ValsatoApplication.SetContext(new Core.Context(ValsatoApplication.Configuration.ExtractCoreConfiguration(_discoveryMode)));

            //Initialize application global proprieties
            Application.EnableVisualStyles();
            // Both calls must come before the first window, including the message box below, or
            // Windows Forms rejects the text rendering setting.
            Application.SetCompatibleTextRenderingDefault(false);

            //Check if TeamExplorer is installed
            if (!ValsatoApplication.Context.IsTeamExplorerInstalled)
            {
                MessageBox.Show("Team Explorer is not installed!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Returning here skips the main form and the preference save.
                return;
            }

            ItemRegistration();

            //Create and launch the main application window
            _mainForm = new MainForm();
            Application.Run(_mainForm);

            //Save the user settings to file
            UserPreferences preferences = UserPreferences.Default;
            if (preferences != null)
            {
                // Preferences are saved only after the message loop ends without an exception.
                preferences.Save();
            }
        }
    }
}
