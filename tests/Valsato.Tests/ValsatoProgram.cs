using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Valsato.Tests
{
	/// <summary>
	/// The Valsato program started once through its entry point, on a thread of its own, with a
	/// stand-in server of its own and its user files in a folder of its own. Tests act on its windows
	/// through Run, on the program's thread.
	/// </summary>
	public sealed class ValsatoProgram : IDisposable
	{
		public readonly StandInServer StandIn = new StandInServer();
		public readonly string DataHome = Path.Combine(Path.GetTempPath(), "valsato" + Guid.NewGuid().ToString("N").Substring(0, 8));
		readonly Thread _thread;

		public string ConfigurationFile
		{
			get { return Path.Combine(DataHome, "Valsato", "Valsato.config"); }
		}

		public ValsatoProgram()
		{
			// Mono's LocalApplicationData.
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);
			_thread = new Thread(() => typeof(MainForm).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] }));
			_thread.SetApartmentState(ApartmentState.STA);
			_thread.Start();
			// Mono raises Load while it creates the handle, and records the window's thread, which Invoke
			// needs, only after.
			if (!SpinWait.SpinUntil(() => Program.MainForm != null && Program.MainForm.IsHandleCreated && Program.MainForm.InvokeRequired, 60000))
				throw new TimeoutException("Valsato did not start");
			// A first start writes the configuration once the project menus are built.
			WaitFor(() => File.Exists(ConfigurationFile));
		}

		public T Run<T>(Func<T> action)
		{
			return (T)Program.MainForm.Invoke(action);
		}

		public void Run(Action action)
		{
			Program.MainForm.Invoke(action);
		}

		/// <summary>
		/// Waits until the condition, checked on the program's thread, holds.
		/// </summary>
		public void WaitFor(Func<bool> condition)
		{
			Assert.True(SpinWait.SpinUntil(() => Run(condition), 30000), "timed out");
		}

		public T OpenForm<T>() where T : Form
		{
			return Run(() => Application.OpenForms.OfType<T>().LastOrDefault());
		}

		/// <summary>
		/// The project menus of this program's stand-in server.
		/// </summary>
		internal ProjectToolStripMenuItem ProjectMenu(string name)
		{
			Func<ProjectToolStripMenuItem> menu = () => Program.MainForm.MainMenuStrip.Items.OfType<ProjectToolStripMenuItem>()
				.SingleOrDefault(item => item.Project.Server.Uri == StandIn.Url && item.Project.Name == name);
			WaitFor(() => menu() != null);
			return Run(menu);
		}

		public void Dispose()
		{
			Run(() => Program.MainForm.Close());
			_thread.Join(30000);
			StandIn.Dispose();
			Directory.Delete(DataHome, true);
		}
	}

	[CollectionDefinition("Valsato program")]
	public class ValsatoProgramCollection : ICollectionFixture<ValsatoProgram>
	{
	}
}
