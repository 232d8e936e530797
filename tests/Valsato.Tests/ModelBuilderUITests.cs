using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Valsato.Model.BuilderUI;
using Valsato.Model.Generator;
using Xunit;

namespace Valsato.Tests
{
	/// <summary>
	/// Valsato.Model.BuilderUI started through its entry point, on a thread of its own, on a stand-in
	/// server; tests act on its windows on that thread.
	/// </summary>
	public class ModelBuilderUITests : IDisposable
	{
		readonly StandInServer _standIn = new StandInServer();
		readonly string _model = Path.Combine(Path.GetTempPath(), "model" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".wimd");
		Thread _thread;

		public void Dispose()
		{
			Form main = OpenForms().OfType<Valsato.Model.BuilderUI.MainForm>().SingleOrDefault();
			if (main != null && main.IsHandleCreated && main.InvokeRequired)
				main.Invoke((MethodInvoker)main.Close);
			_thread.Join(30000);
			_standIn.Dispose();
			File.Delete(_model);
		}

		void Start(params string[] args)
		{
			_thread = new Thread(() => typeof(Valsato.Model.BuilderUI.MainForm).Assembly.EntryPoint.Invoke(null, new object[] { args }));
			_thread.SetApartmentState(ApartmentState.STA);
			_thread.Start();
		}

		static T Wait<T>(Func<T> find) where T : class
		{
			T found = null;
			Assert.True(SpinWait.SpinUntil(() => (found = find()) != null, 30000), "timed out");
			return found;
		}

		/// <summary>
		/// The open windows, read from this thread while the program's thread may change them.
		/// </summary>
		static Form[] OpenForms()
		{
			try
			{
				return Application.OpenForms.Cast<Form>().ToArray();
			}
			catch (InvalidOperationException)
			{
				return new Form[0];
			}
		}

		/// <summary>
		/// Waits for a window whose Invoke runs on the program's thread: Mono raises Load (and so shows
		/// a dialog opened there) while it creates the handle, before it records the thread, and until
		/// then Invoke runs on the caller's thread.
		/// </summary>
		static T WaitForm<T>(Func<T, bool> condition = null) where T : Form
		{
			return Wait(() => OpenForms().OfType<T>().FirstOrDefault(form => form.IsHandleCreated && form.InvokeRequired && (condition == null || (bool)form.Invoke(new Func<bool>(() => condition(form))))));
		}

		static void On(Control control, Action action)
		{
			control.Invoke(action);
		}

		static T Control<T>(Form form, string name) where T : Control
		{
			return (T)form.Controls.Find(name, true).Single();
		}

		/// <summary>
		/// Answers the message box the program shows, and gives its text.
		/// </summary>
		static string CloseMessageBox()
		{
			Form box = WaitForm<Form>(f => f.GetType().Name == "MessageBoxForm");
			string text = (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
			On(box, box.Close);
			return text;
		}

		Valsato.Model.BuilderUI.MainForm NewModelOfAlpha()
		{
			Start();
			ConnectingForm connecting = WaitForm<ConnectingForm>(form => Control<ComboBox>(form, "cbServer").Items.Count > 0);
			On(connecting, () =>
			{
				ComboBox servers = Control<ComboBox>(connecting, "cbServer");
				servers.SelectedItem = servers.Items.Cast<Valsato.TeamSystem.TeamFoundationServer>().Single(server => server.Uri == _standIn.Url);
				ListBox projects = Control<ListBox>(connecting, "lbProject");
				projects.SelectedItem = projects.Items.Cast<Valsato.TeamSystem.Project>().Single(project => project.Name == "Alpha");
				Control<Button>(connecting, "btnOk").PerformClick();
			});
			return WaitForm<Valsato.Model.BuilderUI.MainForm>(form => form.Enabled);
		}

		static List<WorkItemInfo> Types(Valsato.Model.BuilderUI.MainForm main)
		{
			return (List<WorkItemInfo>)main.Invoke(new Func<List<WorkItemInfo>>(() =>
				Control<DataGridView>(main, "dgvWorkItem").Rows.Cast<DataGridViewRow>().Select(row => (WorkItemInfo)row.DataBoundItem).ToList()));
		}

		/// <summary>
		/// Clicks Save; the click ends once its dialogs are answered. Until then a call to the program may
		/// run in a closed dialog's message loop, where closing the main window leaves the program running.
		/// </summary>
		IAsyncResult Save(Valsato.Model.BuilderUI.MainForm main)
		{
			return main.BeginInvoke((MethodInvoker)(() => Control<Button>(main, "btnSaveModelFile").PerformClick()));
		}

		static void SetNamespace(Valsato.Model.BuilderUI.MainForm main)
		{
			On(main, () =>
			{
				TextBox ns = Control<TextBox>(main, "tbNamespace");
				ns.Text = "Alpha.Model";
				ns.DataBindings[0].WriteValue();
			});
		}

		/// <summary>
		/// Answers the save dialog of the first save with the test's model file.
		/// </summary>
		void ChooseTheModelFile()
		{
			Form dialog = WaitForm<Form>(form => form.Text == "Save As");
			On(dialog, () =>
			{
				dialog.Controls.OfType<ComboBox>().Single(box => box.Text == "Alpha").Text = _model;
				dialog.Controls.OfType<Button>().Single(button => button.Text == "Save").PerformClick();
			});
		}

		[Fact]
		public void MakesANewModelSavesItAndOpensItAgain()
		{
			Valsato.Model.BuilderUI.MainForm main = NewModelOfAlpha();
			List<WorkItemInfo> types = Types(main);
			Assert.Equal(new[] { "Bug", "Task", "Scenario", "Risk" }, types.Select(type => type.WITypeName).ToArray());
			types[0].ClassName = "Defect";
			types[2].Selected = false;
			types[3].Selected = false;
			// The properties of Task, renamed in their own window.
			On(main, () => Control<DataGridView>(main, "dgvWorkItem").CurrentCell = Control<DataGridView>(main, "dgvWorkItem").Rows[1].Cells[1]);
			IAsyncResult doubleClick = main.BeginInvoke((MethodInvoker)(() => typeof(Control).GetMethod("OnDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(Control<DataGridView>(main, "dgvWorkItem"), new object[] { EventArgs.Empty })));
			PropertySelectionForm properties = WaitForm<PropertySelectionForm>();
			On(properties, () =>
			{
				DataGridView grid = Control<DataGridView>(properties, "dgvProperty");
				Valsato.Model.BuilderUI.PropertyInfo title = grid.Rows.Cast<DataGridViewRow>().Select(row => (Valsato.Model.BuilderUI.PropertyInfo)row.DataBoundItem).Single(p => p.Name == "Title");
				title.PropertyName = "Summary";
				title.IsNotNull = true;
				Control<Button>(properties, "btnClose").PerformClick();
			});
			main.EndInvoke(doubleClick);
			SetNamespace(main);
			IAsyncResult saving = Save(main);
			ChooseTheModelFile();
			main.EndInvoke(saving);
			Assert.Equal("Model Builder - " + _model, (string)main.Invoke(new Func<string>(() => main.Text)));
			On(main, main.Close);
			_thread.Join(30000);

			ModelDefinition saved;
			using (Stream s = File.OpenRead(_model))
				saved = ModelDefinition.LoadFromStream(s);
			Assert.Equal("Alpha.Model", saved.Namespace);
			Assert.Equal(new[] { "Defect", "Task" }, saved.ClassDefinitions.Select(c => c.ClassName).ToArray());
			Assert.Contains(saved.ClassDefinitions[1].FieldDefinitions, f => f.ReferenceName == "System.Title" && f.PropertyName == "Summary");

			Start(_model);
			main = WaitForm<Valsato.Model.BuilderUI.MainForm>(form => form.Enabled);
			types = Types(main);
			Assert.Equal(new[] { true, true, false, false }, types.Select(type => type.Selected).ToArray());
			Assert.Equal("Defect", types[0].ClassName);
			Valsato.Model.BuilderUI.PropertyInfo reopened = types[1].PropertyInfoList.Single(p => p.ReferenceName == "System.Title");
			Assert.Equal("Summary", reopened.PropertyName);
			Assert.True(reopened.IsNotNull);
		}

		[Fact]
		public void SavingChecksTheNamespaceAndTheNames()
		{
			Valsato.Model.BuilderUI.MainForm main = NewModelOfAlpha();
			IAsyncResult saving = Save(main);
			Assert.Equal("Invalid namespace", CloseMessageBox());
			main.EndInvoke(saving);
			SetNamespace(main);
			Types(main)[1].ClassName = "Not a name";
			saving = Save(main);
			ChooseTheModelFile();
			Assert.Equal("Informations for 'Task' are not valid", CloseMessageBox());
			main.EndInvoke(saving);
			Assert.False(File.Exists(_model));
		}

		[Fact]
		public void CancellingTheConnectionEndsTheProgram()
		{
			Start();
			ConnectingForm connecting = WaitForm<ConnectingForm>();
			On(connecting, () => Control<Button>(connecting, "btnCancel").PerformClick());
			Assert.True(_thread.Join(30000));
		}
	}
}
