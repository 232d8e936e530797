/*
 * Drives the running program's menus and windows the way a user would and checks what they show,
 * along with what a fresh connection to the server at StandIn.Url reads back. xUnit passes every
 * fact the same ValsatoProgram through the "Valsato program" collection, so all facts share one
 * main form, one configuration file and one server, and each fact closes the windows it opened.
 * Each step that touches a control goes through _program.Run, which returns its value to the test
 * thread, and _program.WaitFor polls until a condition holds. Actions that raise a modal prompt
 * are posted with BeginInvoke, so Run returns before the prompt blocks and AnswerMessageBox can
 * then click one of its buttons.
 */
using System;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Valsato.Core;
using Valsato.Core.Winform;
using Valsato.Lib;
using Valsato.QuickTasks;
using Valsato.TeamSystem;
using Valsato.ToolForms;
using Xunit;

namespace Valsato.Tests
{
	/// <summary>
	/// The jobs of the Valsato program, as a user does them, on its stand-in server.
	/// </summary>
	[Collection("Valsato program")]
	public class ValsatoTests
	{
		/// <summary>
		/// The one shared program for the collection; each fact reaches the UI only through it.
		/// </summary>
		readonly ValsatoProgram _program;

		/// <summary>
		/// xUnit builds a new ValsatoTests for every fact and passes in the same collection fixture
		/// each time.
		/// </summary>
		public ValsatoTests(ValsatoProgram program)
		{
			_program = program;
		}

		[Fact]
		public void StartsWithAMenuPerProjectAndSavesThemInTheConfiguration()
		{
			Assert.Equal("Alpha", _program.ProjectMenu("Alpha").Text);
			Assert.Equal("Beta", _program.ProjectMenu("Beta").Text);
			string configuration = File.ReadAllText(_program.ConfigurationFile);
			// The configuration file on disk already holds the server's URL in a TFSUri element,
			// written at startup.
			Assert.Contains("<TFSUri>" + _program.StandIn.Url + "</TFSUri>", configuration);
			// The count is read on the UI thread; the main form must hold exactly one ListBox, or
			// Single throws.
			Assert.True(_program.Run(() => Program.MainForm.Controls.OfType<ListBox>().Single().Items.Count) > 0);
		}

		/// <summary>
		/// Copies the texts on the UI thread. A separator's Text is empty, which is why expected
		/// arrays use "" for separators.
		/// </summary>
		string[] Texts(ToolStripItemCollection items)
		{
			return _program.Run(() => items.Cast<ToolStripItem>().Select(item => item.Text).ToArray());
		}

		void WaitForQueries(ToolStripMenuItem menu)
		{
			// Query items are read only once every WorkItemQueryToolStripMenuItem under the menu
			// is enabled; facts that list queries call this first.
			_program.WaitFor(() => menu.DropDownItems.OfType<WorkItemQueryToolStripMenuItem>().All(item => item.Enabled));
		}

		[Fact]
		public void AProjectMenuHasTheQueriesTheNewItemsAndTheManagers()
		{
			ProjectToolStripMenuItem alpha = _program.ProjectMenu("Alpha");
			WaitForQueries(alpha);
			// The expected order is queries, separator, new-item entries, separator, managers,
			// separator; Take(13) leaves out whatever comes after them.
			Assert.Equal(new[] { "Active Bugs", "All Work Items", "UI Tasks and Scenarios", "My Work Items (Private)", "",
				"New Bug ...", "New Task ...", "New Scenario ...", "New Risk ...", "", "Area Manager...", "Iteration Manager...", "" },
				Texts(alpha.DropDownItems).Take(13).ToArray());
		}

		/// <summary>
		/// A menu of Alpha on a configuration row of the test's own.
		/// </summary>
		ProjectToolStripMenuItem ConfiguredMenu(bool filterQueries, bool filterWorkItems, string separator)
		{
			// A fresh ConfigurationDataSet is built, so the program's own configuration file is
			// untouched. Row values go in column order: server URI, project, display text "A", the
			// two filter flags and the separator.
			ConfigurationDataSet data = new ConfigurationDataSet();
			string uri = _program.StandIn.Url.ToString();
			var row = (ConfigurationDataSet.ProjectTableRow)data.ProjectTable.Rows.Add(uri, "Alpha", "A", filterQueries, filterWorkItems, separator);
			data.QueryTable.Rows.Add(uri, "Alpha", "Active Bugs", true);
			data.QueryTable.Rows.Add(uri, "Alpha", "My Work Items", true);
			data.WITypeTable.Rows.Add(uri, "Alpha", "Task");
			// The project comes from the application's own server object, and the menu is built on
			// the UI thread because it is a control.
			Project project = ValsatoApplication.Context.Servers.Single(server => server.Uri == _program.StandIn.Url).GetProject("Alpha");
			return _program.Run(() => new ProjectToolStripMenuItem(project, row));
		}

		[Fact]
		public void TheConfigurationFiltersQueriesAndTypes()
		{
			// Both filters are on, so only the listed queries and the listed Task type appear, and
			// the menu shows the row's text "A".
			ProjectToolStripMenuItem menu = ConfiguredMenu(true, true, null);
			WaitForQueries(menu);
			Assert.Equal("A", menu.Text);
			// "My Work Items" is a private query: the row names a team query.
			Assert.Equal(new[] { "Active Bugs", "", "New Task ...", "" }, Texts(menu.DropDownItems).Take(4).ToArray());
		}

		[Fact]
		public void QueriesMakeATreeOnTheSeparator()
		{
			// With " " as the separator, a query name splits into a path: "Active Bugs" becomes
			// Active then Bugs. Because queries are filtered, only "Active" precedes the new-item
			// entries.
			ProjectToolStripMenuItem menu = ConfiguredMenu(true, false, " ");
			Assert.Equal(new[] { "Active", "New Bug ..." }, Texts(menu.DropDownItems).Take(2).ToArray());
			menu = ConfiguredMenu(false, false, " ");
			// Unfiltered, the four queries give the first words Active, All, UI and My.
			Assert.Equal(new[] { "Active", "All", "UI", "My", "New Bug ..." }, Texts(menu.DropDownItems).Take(5).ToArray());
			// Index 1 is "All"; its first child is "Work", under which "Items" is the leaf of "All
			// Work Items".
			ToolStripMenuItem work = (ToolStripMenuItem)_program.Run(() => ((ToolStripMenuItem)menu.DropDownItems[1]).DropDownItems[0]);
			Assert.Equal("Work", work.Text);
			WaitForQueries(work);
			Assert.Equal(new[] { "Items" }, Texts(work.DropDownItems));
		}

		[Fact]
		public void AQueryMenuListsItsWorkItemsAndOpensThem()
		{
			ProjectToolStripMenuItem alpha = _program.ProjectMenu("Alpha");
			WaitForQueries(alpha);
			// Index 0 is the Active Bugs query item once the queries have loaded.
			ToolStripMenuItem activeBugs = _program.Run(() => (ToolStripMenuItem)alpha.DropDownItems[0]);
			// Each work item shows as "#id title", followed by a separator and the two query
			// actions; the entry for #7 is compared by its prefix only.
			Assert.Equal(new[] { "#1 Crash when saving a query with an empty name", "#7", "", "Open Query...", "Refresh Query" },
				Texts(activeBugs.DropDownItems).Select(text => text.StartsWith("#7") ? "#7" : text).ToArray());
			// Clicking a listed item opens a WorkItemForm on that item, titled "Bug #1: " followed
			// by its title.
			_program.Run(() => activeBugs.DropDownItems[0].PerformClick());
			WorkItemForm form = _program.OpenForm<WorkItemForm>();
			Assert.Equal(1, form.WorkItem.Id);
			Assert.StartsWith("Bug #1: ", _program.Run(() => form.Text));
			// Save & Close keeps the window when the save fails.
			Edit(form, "System.Title", "");
			// An empty title makes the save fail, so the window stays visible; Reset then undoes
			// the edit before the window closes.
			_program.Run(() => Item(form, "saveCloseToolStripButton").PerformClick());
			Assert.True(_program.Run(() => form.Visible));
			_program.Run(() => form.WorkItem.Reset());
			_program.Run(() => form.Close());

			// Refresh Query runs the query again: a bug saved elsewhere is listed.
			WorkItem added = _program.StandIn.Connect().GetProject("Alpha").Types.Single(t => t.Name == "Bug").NewWorkItem();
			added.Title = "Saved elsewhere";
			added["Priority"] = 2;
			Assert.True(added.Save());
			_program.Run(() => activeBugs.DropDownItems.Cast<ToolStripItem>().Single(item => item.Text == "Refresh Query").PerformClick());
			// The new entry takes the "#id title" form, with the id the server assigned on Save.
			Assert.Contains("#" + added.Id + " Saved elsewhere", Texts(activeBugs.DropDownItems));
		}

		/// <summary>
		/// Calls a protected member of a window, as a user's action would.
		/// </summary>
		static object Call(object target, string method, params object[] arguments)
		{
			// Takes the first instance method, public or not, whose name and parameter count
			// match; overloads with the same count are not told apart. Exceptions the method
			// throws come back wrapped in a TargetInvocationException.
			return target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
				.First(m => m.Name == method && m.GetParameters().Length == arguments.Length).Invoke(target, arguments);
		}

		WorkItemSourceForm OpenActiveBugs()
		{
			ProjectToolStripMenuItem alpha = _program.ProjectMenu("Alpha");
			WaitForQueries(alpha);
			_program.Run(() => ((ToolStripMenuItem)alpha.DropDownItems[0]).DropDownItems.Cast<ToolStripItem>().Single(item => item.Text == "Open Query...").PerformClick());
			WorkItemSourceForm form = _program.OpenForm<WorkItemSourceForm>();
			Assert.Equal("Alpha - Active Bugs", _program.Run(() => form.Text));
			return form;
		}

		static WorkItemCollectionListControl ListOf(Form form)
		{
			// Searches nested controls too, and expects exactly one list by that name.
			return form.Controls.Find("workItemCollectionList", true).OfType<WorkItemCollectionListControl>().Single();
		}

		static ToolStripItem Button(Form form, string text)
		{
			// Looks only at top-level items of ToolStrips placed directly on the form, matched by
			// text; Item below also walks drop-downs and matches by name.
			return form.Controls.OfType<ToolStrip>().SelectMany(strip => strip.Items.Cast<ToolStripItem>()).Single(item => item.Text == text);
		}

		[Fact]
		public void AQueryWindowEditsAndSavesTheSelectedItem()
		{
			WorkItemSourceForm form = OpenActiveBugs();
			WorkItemCollectionListControl list = _program.Run(() => ListOf(form));
			// The list shows as many items as the same query returns on a fresh connection.
			Assert.Equal(_program.StandIn.Connect().GetProject("Alpha").Queries.Single(q => q.Name == "Active Bugs").GetWorkItems().Length, _program.Run(() => list.VisibleWorkItemCount));
			// The detail pane's item is the one being edited; typing into the control named
			// System.Title marks it modified.
			WorkItem shown = _program.Run(() => form.Controls.Find("workItemMasterDetailCollectionList", true).OfType<WorkItemMasterDetailCollectionListControl>().Single().DetailedWorkItem);
			int revision = shown.Revision;
			_program.Run(() => form.Controls.Find("System.Title", true).Single().Text = "Edited in the query window");
			Assert.True(shown.IsModified);
			// A save raises the revision by exactly one, and the System.Rev control shows the new
			// number.
			_program.Run(() => Button(form, "Save Current Work Item").PerformClick());
			Assert.False(shown.IsModified);
			Assert.Equal(revision + 1, shown.Revision);
			Assert.Equal((revision + 1).ToString(), _program.Run(() => form.Controls.Find("System.Rev", true).Single().Text));
			Assert.Equal("Edited in the query window", _program.StandIn.Connect().FindWorkItem(shown.Id).Title);
			_program.Run(() => form.Close());
		}

		[Fact]
		public void AQueryWindowSetsAnAllowedValueOnTheSelectedItemsAndSavesThemAll()
		{
			WorkItemSourceForm form = OpenActiveBugs();
			_program.Run(() =>
			{
				// Every row is selected before the context menu is built, so its actions apply to
				// all the items listed.
				foreach (ListViewItem row in ListOf(form).Controls.OfType<ListView>().Single().Items)
					row.Selected = true;
			});
			// BuildContextMenu is called through reflection, as a right click would, and it builds
			// the menu for the current selection.
			ContextMenuStrip menu = _program.Run(() => (ContextMenuStrip)Call(form, "BuildContextMenu"));
			ToolStripMenuItem state = _program.Run(() => menu.Items.OfType<ToolStripMenuItem>().Single(item => item.Text == "State"));
			// The State submenu lists the field's allowed values; index 1 is "Resolved".
			Assert.Equal(new[] { "Active", "Resolved", "Closed" }, Texts(state.DropDownItems));
			_program.Run(() => state.DropDownItems[1].PerformClick());
			_program.Run(() => Button(form, "Save All Work Items").PerformClick());
			TeamFoundationServer server = _program.StandIn.Connect();
			// After Save All Work Items, both bugs 1 and 7 read Resolved on the server.
			Assert.Equal("Resolved", server.FindWorkItem(1)["System.State"]);
			Assert.Equal("Resolved", server.FindWorkItem(7)["System.State"]);
			_program.Run(() => Button(form, "Refresh").PerformClick());
			// After Refresh, the list count matches the query run again on the server.
			Assert.Equal(server.GetProject("Alpha").Queries.Single(q => q.Name == "Active Bugs").GetWorkItems().Length, _program.Run(() => ListOf(form).VisibleWorkItemCount));
			_program.Run(() => form.Close());
		}

		[Fact]
		public void QuickGotoOpensAnIdAndSearchesText()
		{
			TeamFoundationServer server = ValsatoApplication.Context.Servers.Single(s => s.Uri == _program.StandIn.Url);
			_program.Run(() => QuickGotoForm.ShowQuickTask(server));
			QuickGotoForm quickGoto = _program.OpenForm<QuickGotoForm>();
			// Sets the id box, then posts OnKeyDown with Return through BeginInvoke, so a message
			// box raised by the handler cannot block Run.
			Action<string> enter = text => _program.Run(() =>
			{
				quickGoto.Controls.Find("wiIdTextBox", true).Single().Text = text;
				Program.MainForm.BeginInvoke((MethodInvoker)delegate { Call(quickGoto, "OnKeyDown", new KeyEventArgs(Keys.Return)); });
			});

			// The surrounding spaces are accepted: item 2 opens in a WorkItemForm.
			enter(" 2 ");
			_program.WaitFor(() => Application.OpenForms.OfType<WorkItemForm>().Any(f => f.WorkItem.Id == 2));
			// A number with no matching item gives "Unknown Workitem"; text with no match gives
			// "No work item found".
			enter("999");
			Assert.Equal("Unknown Workitem", AnswerMessageBox("OK"));
			enter("no such words");
			Assert.Equal("No work item found", AnswerMessageBox("OK"));
			enter("crash");
			// Text that matches opens a result window titled with the search text in quotes.
			_program.WaitFor(() => Application.OpenForms.OfType<WorkItemSourceForm>().Any(f => f.Text == "Search result: 'crash'"));
			WorkItemSourceForm results = _program.OpenForm<WorkItemSourceForm>();
			// Only item 1 matches "crash"; its title begins with "Crash", so the match ignores
			// case.
			Assert.Equal(new[] { 1 }, _program.Run(() => ListOf(results).AllWorkItems.Select(wi => wi.Id).ToArray()));
			_program.Run(() =>
			{
				results.Close();
				quickGoto.Close();
				Application.OpenForms.OfType<WorkItemForm>().Single(f => f.WorkItem.Id == 2).Close();
			});
		}

		[Fact]
		public void TheHistoryWindowListsTheItemsOpened()
		{
			WorkItem item = ValsatoApplication.Context.Servers.Single(s => s.Uri == _program.StandIn.Url).FindWorkItem(3);
			// Opening item 3 adds it to the history that the History window lists.
			_program.Run(() => WorkItemForm.ShowWorkItem(item, false));
			// "&History..." sits in the first top-level menu of the main form.
			_program.Run(() => Program.MainForm.MainMenuStrip.Items.Cast<ToolStripMenuItem>().First().DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "&History...").PerformClick());
			WorkItemSourceForm history = _program.OpenForm<WorkItemSourceForm>();
			Assert.Equal("History", _program.Run(() => history.Text));
			Assert.Equal(3, _program.Run(() => ListOf(history).AllWorkItems.First().Id));
			_program.Run(() =>
			{
				history.Close();
				Application.OpenForms.OfType<WorkItemForm>().Single(f => f.WorkItem.Id == 3).Close();
			});
			// The closed windows' editors let go of the item.
			Delegate changed = (Delegate)typeof(WorkItem).GetField("WorkItemValueChanged", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(item);
			// The event's backing field is read through reflection. The check passes when there
			// are no subscribers (null) or when no handler belongs to a WorkItemObjectUserControl.
			Assert.True(changed == null || changed.GetInvocationList().All(handler => !(handler.Target is WorkItemObjectUserControl)));
		}

		static ToolStripItem Item(Form form, string name)
		{
			// Declared as null first so that the lambda can call itself on each drop-down's items.
			Func<ToolStripItemCollection, System.Collections.Generic.IEnumerable<ToolStripItem>> all = null;
			all = items => items.Cast<ToolStripItem>().SelectMany(item => new[] { item }.Concat(item is ToolStripDropDownItem ? all(((ToolStripDropDownItem)item).DropDownItems) : new ToolStripItem[0]));
			// Matches by Name across every level of every ToolStrip on the form, and expects
			// exactly one item.
			return form.Controls.OfType<ToolStrip>().SelectMany(strip => all(strip.Items)).Single(item => item.Name == name);
		}

		/// <summary>
		/// Answers the message box the program shows with one of its buttons, and gives its text.
		/// </summary>
		string AnswerMessageBox(string button)
		{
			Form box = null;
			// Polls for the newest open form whose type is named MessageBoxForm, and keeps it in
			// box for the steps below.
			_program.WaitFor(() => (box = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.GetType().Name == "MessageBoxForm")) != null);
			// The message text is read from the private msgbox_text field; the button is matched
			// with its & mnemonic marker removed.
			string text = _program.Run(() => (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box));
			_program.Run(() => box.Controls.OfType<Button>().Single(b => b.Text.Replace("&", "") == button).PerformClick());
			return text;
		}

		WorkItemForm NewBug()
		{
			// Clicks "New Bug ..." on Alpha; the new window is titled "New Bug" until the item is
			// saved.
			_program.Run(() => _program.ProjectMenu("Alpha").DropDownItems.Cast<ToolStripItem>().Single(item => item.Text == "New Bug ...").PerformClick());
			WorkItemForm form = _program.OpenForm<WorkItemForm>();
			Assert.Equal("New Bug", _program.Run(() => form.Text));
			return form;
		}

		void Edit(Form form, string field, string value)
		{
			// Field controls are named after the field's reference name and can be nested anywhere
			// in the form.
			_program.Run(() => form.Controls.Find(field, true).Single().Text = value);
		}

		[Fact]
		public void ANewItemIsCreatedAndSaveAndNewCopiesTheRecordedFields()
		{
			WorkItemForm form = NewBug();
			// Locked fields are shown and recording is turned on, so the fields edited afterwards
			// are recorded.
			_program.Run(() =>
			{
				((ToolStripButton)Item(form, "showLockedFieldToolStripButton")).PerformClick();
				Item(form, "recordToolStripButton").PerformClick();
			});
			Edit(form, "System.Title", "Recorded title");
			Edit(form, "Microsoft.VSTS.Common.Priority", "2");
			// Title was edited before Priority, yet the label lists them as "Priority, Title".
			Assert.Equal("Priority, Title", _program.Run(() => form.Controls.OfType<StatusStrip>().Single().Items["lockedFieldToolStripStatusLabel"].Text));
			WorkItem first = form.WorkItem;
			// A save that fails keeps the item in the window.
			Edit(form, "System.Title", "");
			// Save and New with an empty title fails, so the window keeps the same unsaved item.
			_program.Run(() => Item(form, "createNewToolStripButton").PerformClick());
			Assert.Same(first, form.WorkItem);
			Edit(form, "System.Title", "Recorded title");
			// Once the title is valid, the first item is saved and replaced by a new one that
			// carries the recorded Title and Priority 2.
			_program.Run(() => Item(form, "createNewToolStripButton").PerformClick());
			Assert.False(first.IsNew);
			Assert.Equal("Recorded title", _program.StandIn.Connect().FindWorkItem(first.Id).Title);
			WorkItem second = form.WorkItem;
			Assert.True(second.IsNew);
			Assert.Equal("Recorded title", second.Title);
			Assert.Equal(2, second["Priority"]);

			// An unsaved new item asks before closing: No keeps the window.
			_program.Run(() => Program.MainForm.BeginInvoke((MethodInvoker)form.Close));
			Assert.Equal("Do you want to close without saving?", AnswerMessageBox("No"));
			Assert.True(_program.Run(() => form.Visible));
			// Saving gives the item an id, and both the window title and the System.Id control
			// show it.
			_program.Run(() => Item(form, "createToolStripButton").PerformClick());
			Assert.False(second.IsNew);
			Assert.Equal("Bug #" + second.Id + ": Recorded title", _program.Run(() => form.Text));
			Assert.Equal(second.Id.ToString(), _program.Run(() => form.Controls.Find("System.Id", true).Single().Text));
			_program.Run(() => form.Close());
		}

		[Fact]
		public void AModelIsSavedFromAnItemAndMakesNewItems()
		{
			WorkItemForm form = NewBug();
			_program.Run(() =>
			{
				((ToolStripButton)Item(form, "showLockedFieldToolStripButton")).PerformClick();
				Item(form, "recordToolStripButton").PerformClick();
			});
			Edit(form, "Microsoft.VSTS.Common.Severity", "1 - Critical");
			Edit(form, "System.Title", "From a model");
			// Save as Model opens a modal NewModelForm, so the click is posted and the test waits
			// for the dialog to appear.
			_program.Run(() => Program.MainForm.BeginInvoke((MethodInvoker)(() => Item(form, "saveAsModel").PerformClick())));
			NewModelForm dialog = null;
			_program.WaitFor(() => (dialog = Application.OpenForms.OfType<NewModelForm>().SingleOrDefault()) != null);
			_program.Run(() =>
			{
				dialog.Controls.OfType<TextBox>().Single().Text = "Critical bug";
				dialog.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
			});
			_program.WaitFor(() => !dialog.Visible);
			// The model is stored in the configuration file under its name.
			Assert.Contains("<ModelName>Critical bug</ModelName>", File.ReadAllText(_program.ConfigurationFile));

			ProjectToolStripMenuItem alpha = _program.ProjectMenu("Alpha");
			// The menu is rebuilt so the new model appears as "New Bug 'Critical bug' ...".
			_program.Run(() => alpha.RebuildMenu());
			_program.Run(() => alpha.DropDownItems.Cast<ToolStripItem>().Single(item => item.Text == "New Bug 'Critical bug' ...").PerformClick());
			// The window opened by the model is the last WorkItemForm open; it holds a new item
			// with the model's Title and Severity.
			WorkItemForm created = _program.Run(() => Application.OpenForms.OfType<WorkItemForm>().Last());
			Assert.NotSame(form, created);
			Assert.True(created.WorkItem.IsNew);
			Assert.Equal("From a model", created.WorkItem.Title);
			Assert.Equal("1 - Critical", created.WorkItem["Severity"]);
			_program.Run(() => created.Close());
			// The original window still holds an unsaved new bug, so closing it prompts, and "Yes"
			// closes it without saving.
			_program.Run(() => Program.MainForm.BeginInvoke((MethodInvoker)form.Close));
			AnswerMessageBox("Yes");
		}

		[Fact]
		public void TheRevisionHistoryShowsAnItemAsItWas()
		{
			WorkItem item = ValsatoApplication.Context.Servers.Single(s => s.Uri == _program.StandIn.Url).FindWorkItem(4);
			_program.Run(() => WorkItemForm.ShowWorkItem(item, false));
			WorkItemForm form = _program.Run(() => Application.OpenForms.OfType<WorkItemForm>().Single(f => f.WorkItem.Id == 4));
			_program.Run(() => Item(form, "historyToolStripButton").PerformClick());
			WorkItemHistoryForm history = _program.OpenForm<WorkItemHistoryForm>();
			// lists[0] is the revision list and lists[1] shows the fields of the selected
			// revision.
			ListView[] lists = _program.Run(() => history.Controls.Find("revisionListView", true).Concat(history.Controls.Find("fieldListView", true)).Cast<ListView>().ToArray());
			Assert.Equal(item.GetRevisionList().Count(), _program.Run(() => lists[0].Items.Count));
			_program.Run(() => lists[0].Items[0].Selected = true);
			string firstTitle = (string)item.GetRevisionList().First().GetField("System.Title").Value;
			// Selecting the first revision fills the field list; the Title row's second column
			// equals that revision's stored title.
			Assert.Equal(firstTitle, _program.Run(() => lists[1].Items.Cast<ListViewItem>().Single(row => row.Text == "Title").SubItems[1].Text));
			_program.Run(() =>
			{
				history.Close();
				form.Close();
			});
		}

		[Fact]
		public void TheAreaManagerMovesItemsBetweenNodes()
		{
			ProjectToolStripMenuItem alpha = _program.ProjectMenu("Alpha");
			_program.Run(() => alpha.DropDownItems.Cast<ToolStripItem>().Single(item => item.Text == "Area Manager...").PerformClick());
			NodeManagementForm form = _program.OpenForm<NodeManagementForm>();
			TreeView tree = _program.Run(() => form.Controls.Find("nodeTreeView", true).OfType<TreeView>().Single());
			ListView list = _program.Run(() => form.Controls.Find("listView", true).OfType<ListView>().Single());
			// Expands the whole tree, then walks it recursively and returns the single node with
			// that text.
			Func<string, TreeNode> node = name => _program.Run(() =>
			{
				tree.ExpandAll();
				Func<TreeNodeCollection, System.Collections.Generic.IEnumerable<TreeNode>> all = null;
				all = nodes => nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(all(n.Nodes)));
				return all(tree.Nodes).Single(n => n.Text == name);
			});
			// Selecting the Server node fills the list with its items, item 7 among them.
			_program.Run(() => tree.SelectedNode = node("Server"));
			Assert.Contains("7", _program.Run(() => list.Items.Cast<ListViewItem>().Select(row => row.Text).ToArray()));

			TreeNode server = node("Database");
			// The drop point lies two pixels inside the Database node, converted to screen
			// coordinates because DragEventArgs carries screen positions.
			Point drop = _program.Run(() => tree.PointToScreen(new Point(server.Bounds.X + 2, server.Bounds.Y + 2)));
			WorkItem seven = _program.Run(() => (WorkItem)list.Items.Cast<ListViewItem>().Single(r => r.Text == "7").Tag);
			Action dragSeven = () => _program.Run(() =>
			{
				ListViewItem row = list.Items.Cast<ListViewItem>().Single(r => r.Text == "7");
				row.Selected = true;
				// The data holds a List of the one dragged item; the drop handler is posted
				// because it asks for confirmation first.
				DataObject data = new DataObject(new System.Collections.Generic.List<WorkItem> { (WorkItem)row.Tag });
				Program.MainForm.BeginInvoke((MethodInvoker)delegate { Call(form, "NodeTreeView_DragDrop", tree, new DragEventArgs(data, 0, drop.X, drop.Y, DragDropEffects.Move, DragDropEffects.Move)); });
			});
			// An unassigned item groups under an empty header; an item that can't be saved is not moved, and says so.
			_program.Run(() =>
			{
				// An empty title makes item 7 fail to save, and with no assignee it groups under
				// an empty header.
				seven.Title = "";
				seven["System.AssignedTo"] = null;
				((ToolStripComboBox)Item(form, "groupByToolStripComboBox")).SelectedItem = "Assigned To";
			});
			Assert.Equal(new[] { "" }, _program.Run(() => list.Groups.Cast<ListViewGroup>().Select(group => group.Header).ToArray()));
			dragSeven();
			Assert.Equal("Move the selected work item to 'Database'?", AnswerMessageBox("Yes"));
			Assert.Equal("Work item 7 was not moved: Field 'Title': Field must not be empty", AnswerMessageBox("OK"));
			// After Reset, selecting Database and then Server again reloads the list before the
			// second drag.
			_program.Run(() => seven.Reset());
			_program.Run(() => tree.SelectedNode = node("Database"));
			_program.Run(() => tree.SelectedNode = node("Server"));
			dragSeven();
			Assert.Equal("Move the selected work item to 'Database'?", AnswerMessageBox("Yes"));
			// A successful move takes item 7 out of the Server list, and its AreaId on the server
			// changes.
			_program.WaitFor(() => list.Items.Cast<ListViewItem>().All(row => row.Text != "7"));
			Assert.Equal(106, _program.StandIn.Connect().FindWorkItem(7)["System.AreaId"]);
			_program.Run(() => form.Close());
		}

		[Fact]
		public void AWindowOpensWhereItWasLeft()
		{
			WorkItemSourceForm form = OpenActiveBugs();
			// The X server's own placement of a new window reaches it shortly after it shows, at
			// times even after a move: the window is moved again until it stays.
			System.Threading.Thread.Sleep(1000);
			// Tries up to 20 times, one second apart, until the window reports the target
			// location.
			for (int tries = 0; tries < 20 && _program.Run(() => form.Location) != new Point(123, 77); tries++)
			{
				_program.Run(() => form.Location = new Point(123, 77));
				System.Threading.Thread.Sleep(1000);
			}
			_program.Run(() => form.Close());
			// Reopening the same query window restores the location it was closed at.
			form = OpenActiveBugs();
			System.Threading.Thread.Sleep(1000);
			Assert.Equal(new Point(123, 77), _program.Run(() => form.Location));
			_program.Run(() => form.Close());
		}

		ToolStripMenuItem TeamSite(string project)
		{
			ProjectToolStripMenuItem menu = _program.ProjectMenu(project);
			ToolStripMenuItem site = _program.Run(() => menu.DropDownItems.OfType<ProjectWssSiteToolStripMenuItem>().Single());
			// The menu shows "Loading..." until the site is read; it is awaited both before and
			// after RefreshSite.
			_program.WaitFor(() => site.Text != "Loading...");
			// Loaded again on its own: other tests' menus may have loaded the same project meanwhile.
			_program.Run(() => ((ProjectWssSiteToolStripMenuItem)site).RefreshSite());
			_program.WaitFor(() => site.Text != "Loading...");
			return site;
		}

		[Fact]
		public void TheTeamSiteMenuListsTheLibrariesFoldersAndDocuments()
		{
			ToolStripMenuItem site = TeamSite("Alpha");
			// Index 3 is "Shared Documents", between the separators that surround the libraries.
			Assert.Equal(new[] { "Open Team Site", "", "Process Guidance", "Shared Documents", "", "Refresh" }, Texts(site.DropDownItems));
			ToolStripMenuItem shared = _program.Run(() => (ToolStripMenuItem)site.DropDownItems[3]);
			Assert.Equal(new[] { "Minutes", "Specifications", "Vision.txt" }, Texts(shared.DropDownItems));
			Func<ToolStripMenuItem, int, ToolStripMenuItem> child = (menu, index) => _program.Run(() => (ToolStripMenuItem)menu.DropDownItems[index]);
			// Child 0 is Minutes, whose one entry is "Empty"; Specifications holds the Archive
			// folder and a document.
			Assert.Equal(new[] { "Empty" }, Texts(child(shared, 0).DropDownItems));
			Assert.Equal(new[] { "Archive", "Query window.doc" }, Texts(child(shared, 1).DropDownItems));
			Assert.Equal(new[] { "Query window draft.doc" }, Texts(child(child(shared, 1), 0).DropDownItems));
			// A document entry keeps its Document in Tag, with a URL path using slashes and a UNC
			// path using backslashes.
			Document vision = Assert.IsType<Document>(_program.Run(() => child(shared, 2).Tag));
			Assert.EndsWith("/Shared Documents/Vision.txt", vision.UrlName);
			Assert.EndsWith("\\Shared Documents\\Vision.txt", vision.UncName);
		}

		[Fact]
		public void AProjectWithoutATeamSiteSaysSo()
		{
			ToolStripMenuItem site = TeamSite("Beta");
			// Beta has no team site, so the menu text states that once loading ends.
			Assert.Equal("No Team Site Found", _program.Run(() => site.Text));
		}
	}
}
