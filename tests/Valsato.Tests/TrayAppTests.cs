using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using GalaSoft.MvvmLight.Messaging;
using Unity;
using Valsato.Core.Configuration;
using Valsato.Core.Repository;
using Valsato.TrayApp.Lib;
using Valsato.TrayApp.Messages;
using Valsato.TrayApp.Model;
using Valsato.UI.Core.HG;
using Xunit;
using Tfs = Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Valsato.Tests
{
	/// <summary>
	/// The tray program's models as its App starts them (WPF itself can't run here): the
	/// configuration read from a file that does not exist yet, one model per collection, and the
	/// stand-in server connected as at an auto-connect.
	/// </summary>
	public sealed class TrayAppStart : IDisposable
	{
		public readonly StandInServer StandIn = new StandInServer();
		public readonly Messenger Messenger = new Messenger();
		internal readonly List<TPCState> States = new List<TPCState>();
		internal readonly TPCModel Collection;
		readonly string _configFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".config");

		public TrayAppStart()
		{
			UnityRepository.InitializeUnityContainter(new UnityContainer());
			UnityRepository.Container.RegisterInstance(Messenger);
			ConfigurationRepository.IntializeRepository(_configFile);
			TPCModel.InitializeFromConfig();
			Collection = TPCModel.Get(StandIn.Url);
			// The Uri token limits the record to this collection's state messages, and subscribing
			// before Connect catches the first state, Connecting.
			Messenger.Register<TPCStateMessage>(this, Collection.Uri, message => States.Add(message.State));
			Collection.Connect();
		}

		public void Dispose()
		{
			StandIn.Dispose();
			File.Delete(_configFile);
		}
	}

	public class TrayAppTests : IClassFixture<TrayAppStart>
	{
		readonly TrayAppStart _app;

		public TrayAppTests(TrayAppStart app)
		{
			_app = app;
		}

		ProjectModel Alpha
		{
			get { return _app.Collection.ProjectList.Single(p => p.Name == "Alpha"); }
		}

		QueryModel RunQuery(string folder, string name)
		{
			// Folders are searched two levels deep, the root's subfolders and their direct
			// subfolders, and the folder name must be unique there.
			QueryModel query = Alpha.QueryRootFolder.SubFolderList.SelectMany(f => new[] { f }.Concat(f.SubFolderList))
				.Single(f => f.Name == folder).QueryList.Single(q => q.Definition.Name == name);
			using (var executed = new ManualResetEvent(false))
			{
				// The query runs and reports back through QueryExecutedMessage with its Id as
				// token; the test fails if that message takes more than 10 seconds, and the
				// subscription is dropped afterwards.
				_app.Messenger.Register<QueryExecutedMessage>(this, query.Id, message => executed.Set());
				query.Refresh();
				Assert.True(executed.WaitOne(10000));
				_app.Messenger.Unregister<QueryExecutedMessage>(this);
			}
			return query;
		}

		/// <summary>
		/// The work item as the server has it now, read by a store of its own.
		/// </summary>
		Tfs.WorkItem OnServer(int id)
		{
			// A store of its own reads the server's current state, not the item the tray holds.
			return new Tfs.WorkItemStore(TPCRepository.Current[_app.StandIn.Url]).GetWorkItem(id);
		}

		static int[] Ids(IEnumerable<IHierarchicalGridDataSourceItem> items)
		{
			// Every item must be a QueryModelItem, or the cast throws.
			return items.Cast<QueryModel.QueryModelItem>().Select(item => item.WorkItemModel.Id.Id).ToArray();
		}

		[Fact]
		public void AFirstStartConnectsToEveryRegisteredCollectionAndTheChoicesAreKept()
		{
			// A file of its own, apart from the fixture's, so this repository starts as at a first
			// start.
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".config");
			try
			{
				var first = new ConfigurationRepository(file);
				var collection = first.ActualTPCConfigList.Single(c => c.Uri == _app.StandIn.Url);
				// On a first start the collection connects automatically and the ribbon is
				// minimized; both changes must survive a save and a new repository over the same
				// file.
				Assert.True(collection.AutoConnect);
				Assert.True(first.RibbonConfiguration.IsMinimized);
				collection.AutoConnect = false;
				first.RibbonConfiguration.IsMinimized = false;
				first.SaveConfiguration();

				var again = new ConfigurationRepository(file);
				Assert.False(again.ActualTPCConfigList.Single(c => c.Uri == _app.StandIn.Url).AutoConnect);
				Assert.False(again.RibbonConfiguration.IsMinimized);
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void AConnectedCollectionListsItsProjectsAndAFavouriteIsLinkedToIt()
		{
			// The states come from the fixture's connect, in the order they were sent.
			Assert.Equal(new[] { TPCState.Connecting, TPCState.Updating, TPCState.UpToDate }, _app.States.ToArray());
			Assert.Equal(new[] { "Alpha", "Beta" }, _app.Collection.ProjectList.Select(p => p.Name).OrderBy(n => n).ToArray());
			// An unknown collection URI gives null.
			Assert.Null(TPCModel.Get(new Uri("http://localhost:8080/nowhere")));

			int notices = 0;
			_app.Messenger.Register<NotificationMessage>(this, ProjectModel.ProjectModelMessageToken, message => notices++);
			Alpha.IsFavorite = true;
			ProjectConfiguration configuration = ConfigurationRepository.Current.Configuration.GetFavoriteProjects().Single();
			try
			{
				// Marking Alpha favorite sends exactly one NotificationMessage on the project
				// model token.
				Assert.Equal(1, notices);
				// Shown under an alias of its own, linked by its server name.
				configuration.Alias = "Our Alpha";
				ProjectModel favourite = Assert.Single(ProjectModel.GetFavoriteProjects());
				Assert.Equal("Our Alpha", favourite.Name);
				Assert.True(favourite.IsConnected);
				Assert.Contains(favourite.QueryRootFolder.SubFolderList, folder => folder.Name == "Team Queries");
			}
			finally
			{
				// The fixture is shared, so the alias and the favorite are put back for the tests
				// that follow.
				configuration.Alias = string.Empty;
				Alpha.IsFavorite = false;
				_app.Messenger.Unregister<NotificationMessage>(this);
			}
			Assert.Empty(ProjectModel.GetFavoriteProjects());
		}

		[Fact]
		public void AListQueryShowsItsItemsAndSavesAllThatWereEdited()
		{
			QueryModel bugs = RunQuery("Team Queries", "Active Bugs");
			Assert.Equal(new[] { 1, 7 }, Ids(bugs.GetItems()));
			var columns = bugs.GetColumnInfoList();
			Assert.Equal(new[] { "ID", "Title", "State", "Assigned To" }, columns.Select(c => c.PropertyName).ToArray());
			Assert.Equal(new ListSortDirection?[] { ListSortDirection.Ascending, null, null, null }, columns.Select(c => c.SortDirection).ToArray());
			Assert.Equal(OnServer(1).Title, bugs.GetItems()[0].GetPropertyValue("Title"));

			int modified = 0;
			// One title edit on a listed item sends exactly one QueryResultModifiedMessage for
			// this query.
			_app.Messenger.Register<QueryResultModifiedMessage>(this, bugs.Id, message => modified++);
			WorkItemModel seven = bugs.GetItems().Cast<QueryModel.QueryModelItem>().Last().WorkItemModel;
			seven.WorkItem.Title = "Edited in the tray";
			_app.Messenger.Unregister<QueryResultModifiedMessage>(this);
			Assert.Equal(1, modified);
			Assert.True(bugs.IsModified);

			// SaveAll writes the edit to the server and clears IsModified; item 7 keeps the new
			// title for the rest of the class.
			bugs.SaveAll();
			Assert.False(bugs.IsModified);
			Assert.Equal("Edited in the tray", OnServer(7).Title);
		}

		[Fact]
		public void ATreeQueryShowsTheLinkedItemsUnderTheirParents()
		{
			QueryModel tree = RunQuery("Work Breakdown", "Scenarios and their Work");
			Assert.Equal(ColumnType.Hierarchical, tree.GetColumnInfoList().Single(c => c.PropertyName == "Title").Type);
			var top = tree.GetItems();
			// Items 5 and 9 are at the top, 3 and 8 under 5, and 1 under 8, while 3 has no
			// children.
			Assert.Equal(new[] { 5, 9 }, Ids(top));
			var underFive = top[0].GetSubItems();
			Assert.Equal(new[] { 3, 8 }, Ids(underFive));
			Assert.Equal(new[] { 1 }, Ids(underFive[1].GetSubItems()));
			Assert.False(underFive[0].HasSubItems);
			// Sorted by its title, the title still carries the tree.
			Assert.Equal(ColumnType.Hierarchical, RunQuery("Work Breakdown", "Scenarios and their Work by Title").GetColumnInfoList().Single(c => c.PropertyName == "Title").Type);
		}

		[Fact]
		public void ANewItemIsSavedAndASaveThatMeetsAChangeMeanwhileWaitsForAReset()
		{
			WorkItemModel task = WorkItemModel.Create(Alpha.WorkItemTypeModelList.Single(t => t.Name == "Task"));
			Assert.True(task.IsNew);
			task.WorkItem.Title = "Made in the tray";
			Assert.True(task.CanBeSaved);
			// After the save the task is no longer new and has an Id the server knows.
			WorkItemModel.Save(new[] { task });
			Assert.False(task.IsNew);
			Assert.Equal("Made in the tray", OnServer(task.Id.Id).Title);

			WorkItemModel two = WorkItemModel.Get(2, _app.Collection);
			// Item 2's model is taken before another store changes the item, so the tray's save
			// meets a change made meanwhile.
			Tfs.WorkItem other = OnServer(2);
			other.Title = "Changed meanwhile";
			other.Save();
			two.WorkItem.Title = "Lost";
			WorkItemModel.Save(new[] { two });
			// The save is not merged: the model reports a save error and cannot be saved again
			// until Reset clears it.
			Assert.True(two.HasSaveError);
			Assert.False(two.CanBeSaved);
			two.Reset();
			Assert.False(two.HasSaveError);
		}
	}
}
