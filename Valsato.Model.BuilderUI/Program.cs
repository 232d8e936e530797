using System;
using System.Windows.Forms;

namespace Valsato.Model.BuilderUI
{
    static class Program
    {
        /// <summary>
        /// Starts the model builder; a .wimd path given on the command line is opened.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm { ModelPathCmdArgument = args.Length > 0 ? args[0] : null });
        }
    }
}
