using System;
using System.IO;
using System.Linq;
using Valsato.Core;
using Valsato.Core.Configuration;
using Valsato.Core.Data;
using Valsato.TeamSystem;
using Valsato.TeamSystem.Collections;
using Xunit;

namespace Valsato.Tests
{
	/// <summary>
	/// The jobs of Valsato.Core on the stand-in server.
	/// </summary>
	public class CoreTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance of the class for every test, so each test starts its own
		/// StandInServer, and Dispose stops it when that test ends.
		/// </summary>
		readonly StandInServer _standIn = new StandInServer();

		public void Dispose()
		{
			_standIn.Dispose();
		}

		[Fact]
		public void AContextConnectsToTheRegisteredServers()
		{
			Context context = new Context(false);
			Assert.True(context.IsTeamExplorerInstalled);
			TeamFoundationServer server = context.Servers.Single(s => s.Uri == _standIn.Url);
			Assert.True(server.Connected);
			Assert.Equal(new[] { "Alpha", "Beta" }, server.Projects.Select(p => p.Name).ToArray());
		}

		[Fact]
		public void AWorkItemModelIsSavedAndMakesNewItems()
		{
			ConfigurationDataSet saved = null;
			// The Save delegate keeps the data set it is handed, so the test can check that
			// SaveModel passes context.Configuration itself.
			Context context = new Context(new CoreConfiguration { Mode = ContextMode.Normal, Save = data => saved = data });
			Project alpha = _standIn.Connect().GetProject("Alpha");
			WorkItem source = alpha.Server.FindWorkItem(1);

			WorkItemModel model = WorkItemModel.NewModel(context, alpha, "Bug", "Urgent bug");
			// Only these three fields are copied from item 1, so the item created later must carry
			// item 1's title, Priority 1 and Area ID 103.
			model.PopulateFields(source, new[] { "Title", "Priority", "Area ID" });
			model.SaveModel();
			Assert.Same(context.Configuration, saved);

			// The saved data set goes out as XML and into a new data set, and a Context over that
			// must give exactly one model for Alpha; this proves the model survives serialization.
			StringWriter xml = new StringWriter();
			saved.WriteXml(xml);
			ConfigurationDataSet loaded = new ConfigurationDataSet();
			loaded.ReadXml(new StringReader(xml.ToString()));
			WorkItemModel read = Assert.Single(WorkItemModel.GetModels(new Context(new CoreConfiguration { Data = loaded }), alpha));
			Assert.Equal("Bug", read.WorkItemType);
			WorkItem created = read.CreateWorkItem();
			Assert.True(created.IsNew);
			Assert.Equal(source.Title, created.Title);
			Assert.Equal(1, created["Priority"]);
			Assert.Equal(103, created["Area ID"]);
		}

		[Fact]
		public void TheComparerSortsByAFieldNullsFirst()
		{
			TeamFoundationServer server = _standIn.Connect();
			// The new Task is never saved, so its Id is 0 and it has no priority, which is the
			// null case of the comparer.
			WorkItem newItem = server.GetProject("Alpha").Types.Single(t => t.Name == "Task").NewWorkItem();
			var items = new[] { server.FindWorkItem(8), newItem, server.FindWorkItem(1), server.FindWorkItem(2) }.ToList();
			WorkItemComparer comparer = new WorkItemComparer { Field = server.GetProject("Alpha").QueryFields.Single(f => f.ReferenceName == "Microsoft.VSTS.Common.Priority"), CompareAscending = true };
			items.Sort(comparer);
			// Ascending puts the item with no priority (Id 0) first, then items 1, 2 and 8 in
			// priority order.
			Assert.Equal(new[] { 0, 1, 2, 8 }, items.Select(wi => wi.Id).ToArray());
			comparer.CompareAscending = false;
			items.Sort(comparer);
			// Descending gives the exact reverse, so the null priority then comes last.
			Assert.Equal(new[] { 8, 2, 1, 0 }, items.Select(wi => wi.Id).ToArray());
		}

		[Fact]
		public void TheGlobalConfigurationIsSavedAndLoadedAgain()
		{
			GlobalConfiguration configuration = new GlobalConfiguration();
			Assert.Contains(configuration.AppendRegisteredTPC(true), tpc => tpc.Uri == _standIn.Url);
			Assert.Empty(configuration.AppendRegisteredTPC(true));
			ProjectConfiguration alpha = configuration.CreateProjectConfiguration(_standIn.Url, "Alpha");
			alpha.IsFavorite = true;
			// The surrounding spaces are dropped on the way through: the loaded list shows "Zeta"
			// in Alpha's place, after Beta.
			alpha.Alias = " Zeta ";
			configuration.CreateProjectConfiguration(_standIn.Url, "Beta");
			configuration.SetParameterValue("Query", "MaxOnMenu", 20);
			// The second value for the same section and name replaces the first, so 25 is read
			// back.
			configuration.SetParameterValue("Query", "MaxOnMenu", 25);
			configuration.SetParameterValue("Tray", "Balloons", true);
			configuration.SetParameterValue("Tray", "Title", "Valsato");
			MemoryStream stream = new MemoryStream();
			configuration.Save(stream);
			// The stream is rewound, otherwise Load would start reading at its end.
			stream.Position = 0;

			GlobalConfiguration loaded = GlobalConfiguration.Load(stream);
			TPCConfiguration collection = loaded.GetTPC(_standIn.Url);
			Assert.True(collection.AutoConnect);
			Assert.Equal(new[] { "Beta", "Zeta" }, collection.ProjectConfigurationList.Select(p => p.Name).ToArray());
			// The favorite is still found under its server name, Alpha, even though it carries an
			// alias.
			Assert.Equal("Alpha", loaded.GetFavoriteProjects().Single().TFSName);
			Assert.Equal(25, loaded.GetParameterValue("Query", "MaxOnMenu", 0));
			Assert.True(loaded.GetParameterValue("Tray", "Balloons", false));
			Assert.Equal("Valsato", loaded.GetParameterValue("Tray", "Title", "none"));
			// A parameter that was never set gives back the default passed in.
			Assert.Equal("none", loaded.GetParameterValue("Tray", "Tooltip", "none"));
		}

		[Fact]
		public void AQuerySourceAnnouncesTheQueryResult()
		{
			WorkItemQuery query = _standIn.Connect().GetProject("Alpha").Queries.Single(q => q.Name == "Active Bugs");
			QueryCollectionSource source = new QueryCollectionSource(query);
			WorkItemCollectionResult result = null;
			source.Refreshed += (sender, e) => result = e.Result;
			source.Refresh();
			Assert.Equal(new[] { 1, 7 }, result.Collection.Select(wi => wi.Id).ToArray());

			// A Refreshing handler that sets Cancel stops the refresh before Refreshed is raised,
			// so result stays null although the first handler is still attached.
			source.Refreshing += (sender, e) => e.Cancel = true;
			result = null;
			source.Refresh();
			Assert.Null(result);
		}

		[Fact]
		public void TheDiffSourceMarksWhatChangedSinceTheLastRefresh()
		{
			Project alpha = _standIn.Connect().GetProject("Alpha");
			WorkItemCollectionDiffSource source = new WorkItemCollectionDiffSource(new QueryCollectionSource(alpha.Queries.Single(q => q.Name == "Active Bugs")));
			WorkItemCollection collection = null;
			source.Refreshed += (sender, e) => collection = e.Result.Collection;
			source.Refresh();
			// The first refresh has nothing earlier to compare with, so every item has status
			// None.
			Assert.All(collection, wi => Assert.Equal(WorkItemCollectionStatus.None, collection.GetStatus(wi)));

			// Closing item 1 and adding a new priority-2 bug change what "Active Bugs" returns
			// before the second refresh.
			WorkItem closed = alpha.Server.FindWorkItem(1);
			closed["System.State"] = "Closed";
			Assert.True(closed.Save());
			WorkItem added = alpha.Types.Single(t => t.Name == "Bug").NewWorkItem();
			added.Title = "Diff test";
			added["Microsoft.VSTS.Common.Priority"] = 2;
			Assert.True(added.Save());
			source.Refresh();
			// Item 1 left the result but stays in the collection marked Deleted, 7 is unchanged
			// and the new bug is Added.
			Assert.Equal(WorkItemCollectionStatus.Deleted, collection.GetStatus(collection.Single(wi => wi.Id == 1)));
			Assert.Equal(WorkItemCollectionStatus.None, collection.GetStatus(collection.Single(wi => wi.Id == 7)));
			Assert.Equal(WorkItemCollectionStatus.Added, collection.GetStatus(collection.Single(wi => wi.Id == added.Id)));
		}
	}
}
