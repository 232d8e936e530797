using System;
using System.Linq;
using Valsato.Core;
using Valsato.TeamSystem;
using Xunit;

namespace Valsato.Tests
{
	/// <summary>
	/// The jobs of Valsato.Core on the stand-in server.
	/// </summary>
	public class CoreTests : IDisposable
	{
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
			Context context = new Context(new CoreConfiguration { Mode = ContextMode.Normal, Save = data => saved = data });
			Project alpha = _standIn.Connect().GetProject("Alpha");
			WorkItem source = alpha.Server.FindWorkItem(1);

			WorkItemModel model = WorkItemModel.NewModel(context, alpha, "Bug", "Urgent bug");
			model.PopulateFields(source, new[] { "Title", "Priority", "Area ID" });
			model.SaveModel();
			Assert.Same(context.Configuration, saved);

			WorkItemModel read = Assert.Single(WorkItemModel.GetModels(new Context(new CoreConfiguration { Data = saved }), alpha));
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
			WorkItem newItem = server.GetProject("Alpha").Types.Single(t => t.Name == "Task").NewWorkItem();
			var items = new[] { server.FindWorkItem(8), newItem, server.FindWorkItem(1), server.FindWorkItem(2) }.ToList();
			WorkItemComparer comparer = new WorkItemComparer { Field = server.GetProject("Alpha").QueryFields.Single(f => f.ReferenceName == "Microsoft.VSTS.Common.Priority"), CompareAscending = true };
			items.Sort(comparer);
			Assert.Equal(new[] { 0, 1, 2, 8 }, items.Select(wi => wi.Id).ToArray());
			comparer.CompareAscending = false;
			items.Sort(comparer);
			Assert.Equal(new[] { 8, 2, 1, 0 }, items.Select(wi => wi.Id).ToArray());
		}
	}
}
