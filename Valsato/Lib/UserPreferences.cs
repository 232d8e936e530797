/*
 * Remembers each window's position and size in a typed dataset, with rows keyed by window name,
 * which defaults to the form's title. The constructor loads the dataset from an XML file and then
 * deletes stale rows. WindowsGetProperties applies a saved row to a form, and WindowsSetProperties
 * records a form's current bounds. Changes stay in memory until Save writes the whole dataset.
 * NotifyUpdate triggers that save only when more than five minutes have passed since the last one.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Linq;

namespace Valsato.Lib
{
    /// <summary>
    /// Per-user window bounds kept as XML under LocalApplicationData\Valsato. Init must run before
    /// Default is read.
    /// </summary>
    class UserPreferences
    {
        const string USERPREF_FILENAME = "Valsato.userpref";

        private static string DataDirectory
        {
            get
            {
                string appData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

                return Path.Combine(appData, "Valsato");
            }
        }
        private static string ConfigurationFileName
        {
            get
            {
                return Path.Combine(DataDirectory, USERPREF_FILENAME);
            }
        }
        private void CheckUserPrefsDirectory()
        {
            var di = new DirectoryInfo(DataDirectory);
            if (!di.Exists) di.Create();
        }

        static UserPreferences _default;

        public static UserPreferences Default
        {
            get
            {
                // Throws until Init has run at least once.
                if (_default == null) throw new InvalidOperationException("Preferences not initialized");
                return _default;
            }
        }

        public static void Init()
        {
            _default = new UserPreferences();
            
        }
        
        UserEnvironmentData _data;

        private UserPreferences()
        {
            _data = new UserEnvironmentData();
            CheckUserPrefsDirectory();
            try
            {
                _data.ReadXml(ConfigurationFileName);
            }
            catch
            {
                // Any read failure, such as a missing or malformed file, rewrites the file from
                // whatever _data holds at that point.
                Save();
                Program.MainForm.ShowMessage(Core.ContextMessageType.Warning, Core.ContextMessageLevel.Normal, "User preference data file created");
            }
            CleanUp();
        }

        private void CleanUp()
        {
            var minDate = DateTime.Now.AddMonths(-1);
            // ToList collects the rows before any Delete runs, so the query is not enumerated
            // while rows are being removed.
            var r = _data.WindowProperty.Where(row => row.UpdateDate < minDate).ToList();
            foreach (var windowPropertyRow in r)
            {
                windowPropertyRow.Delete();
            }
            // Writes the file only when at least one row was deleted.
            if (r.Count > 0) Save();
        }


        public void Save()
        {
            // AcceptChanges commits the pending deletions, so deleted rows are dropped before the
            // XML is written.
            _data.AcceptChanges();
            _data.WriteXml(ConfigurationFileName);
            _lastUpdateDate = DateTime.Now;
        }

        /// <summary>
        /// Starts at DateTime.MinValue, so the first NotifyUpdate saves unless the constructor
        /// already saved.
        /// </summary>
        private DateTime _lastUpdateDate;
        const int MAXMINBETWEENSAVES = 5;
        private void NotifyUpdate()
        {
            // For example, a last save 6 minutes ago saves now, while one 4 minutes ago leaves the
            // changes unsaved until a later call.
            if ((DateTime.Now - _lastUpdateDate).TotalMinutes > MAXMINBETWEENSAVES)
            {
                Save();
                Program.MainForm.ShowMessage(Core.ContextMessageType.Warning, Core.ContextMessageLevel.Normal, "User preference data file saved");
            }
        }

        public void WindowsGetProperties(Form form)
        {
            // Uses the form's title as the row key.
            WindowsGetProperties(form, form.Text);
        }
        public void WindowsGetProperties(Form form, string name)
        {
            var r = _data.WindowProperty.Where(row => name == row.WindowName).FirstOrDefault();
            if (r == null) return;

            // A left edge beyond the virtual screen is pulled back so the window ends 30 px inside
            // it. For example, width 1920 and row width 800 give Left 1090. The stored row is
            // changed as well.
            if (SystemInformation.VirtualScreen.Width < r.Left)
                r.Left = SystemInformation.VirtualScreen.Width - r.Width - 30;
            if (SystemInformation.VirtualScreen.Height < r.Top)
                r.Top = SystemInformation.VirtualScreen.Height - r.Height - 30;
            
            // While set, WindowsSetProperties returns without recording, so the bounds being
            // applied below are not written back.
            _isUpdating = true;


            form.StartPosition = FormStartPosition.Manual;
            form.Top = r.Top;
            form.Left = r.Left;
            form.Width = r.Width;
            form.Height = r.Height;
            
            r.UpdateDate = DateTime.Now;
            _isUpdating = false;
            NotifyUpdate();
        }

        private bool _isUpdating;
        public void WindowsSetProperties(Form form, string name)
        {
            // Ignores calls made while a saved row is being applied.
            if (_isUpdating) return;

            var r = _data.WindowProperty.Where(row => name == row.WindowName).FirstOrDefault();

            if (r == null)
            {
                // Adds a new row the first time a name is seen.
                _data.WindowProperty.AddWindowPropertyRow(name, form.Left, form.Top, DateTime.Now, form.Width, form.Height);
            }
            else
            {
                r.UpdateDate = DateTime.Now;
                r.Top = form.Top;
                r.Left = form.Left;
                r.Width = form.Width;
                r.Height = form.Height;
            }
            NotifyUpdate();

        }

        public void WindowsSetProperties(Form form)
        {
            // Uses the form's title as the row key, matching the one-argument
            // WindowsGetProperties.
            WindowsSetProperties(form, form.Text);
        }

    }


}
