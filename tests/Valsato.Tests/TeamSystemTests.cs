using System;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Linq;
using Valsato.TeamSystem;
using Valsato.TeamSystem.Collections;
using Xunit;

namespace Valsato.Tests
{
	/// <summary>
	/// The jobs of Valsato.TeamSystem on the stand-in server, as a caller uses them.
	/// </summary>
	public class TeamSystemTests : IDisposable
	{
		readonly StandInServer _standIn = new StandInServer();

		public void Dispose()
		{
			_standIn.Dispose();
		}

		[Fact]
		public void ConnectsToARegisteredServerAndListsItsProjects()
		{
			Assert.Contains(_standIn.Url, TeamFoundationServer.GetAvailableServers());
			List<TeamFoundationServer> servers = TeamFoundationServer.GetRegisteredServers(null, url => url == _standIn.Url.ToString(), false);
			TeamFoundationServer server = Assert.Single(servers);
			Assert.True(server.Connect());
			Assert.True(server.Connected);
			Assert.Equal(new[] { "Alpha", "Beta" }, server.Projects.Select(p => p.Name).ToArray());
			// The team site base that the SharePoint stand-in registered.
			using (RegistryKey site = Registry.CurrentUser.OpenSubKey(@"Software\Valsato\SharePointStandIn"))
				Assert.Equal(site.GetValue("BaseSiteUrl") + "/Alpha", server.GetProject("Alpha").ProjectSiteUrl);
		}

		[Fact]
		public void AServerThatDoesNotAnswerDoesNotConnect()
		{
			TeamFoundationServer server = TeamFoundationServer.Create(new Uri("http://localhost:8080/nowhere"), null, false);
			// Nothing answers at that address, so Connect returns false instead of throwing.
			Assert.False(server.Connect());
			Assert.False(server.Connected);

			// A connection that fails after signing in, tried again.
			TeamFoundationServer.TeamFoundationServerEventHandler fail = opened => { throw new InvalidOperationException(); };
			TeamFoundationServer.ConnectionOpened += fail;
			try
			{
				server = TeamFoundationServer.Create(_standIn.Url, null, false);
				Assert.False(server.Connect());
			}
			finally
			{
				TeamFoundationServer.ConnectionOpened -= fail;
			}
			// The server object that failed this way still gives false on a second Connect, even
			// with the handler gone.
			Assert.False(server.Connect());
		}

		[Fact]
		public void RunsAStoredQuery()
		{
			Project alpha = _standIn.Connect().GetProject("Alpha");
			WorkItemQuery query = alpha.Queries.Single(q => q.Name == "Active Bugs");
			Assert.True(query.IsTeamQuery);
			Assert.Equal(new[] { 1, 7 }, query.GetWorkItems().Select(wi => wi.Id).ToArray());
			Assert.Equal(new[] { "ID", "Title", "State", "Assigned To" }, query.Fields.Select(f => f.Name).ToArray());
			Assert.Equal(SortFieldEnum.Ascending, query.SortFields[0].SortType);
			Assert.Equal("Priority", query.SortFields[0].Name);
			// An ad-hoc query with the same name and WIQL is not equal to the stored query, in
			// either direction.
			WorkItemQuery adHoc = new WorkItemQuery(alpha.Server, null, query.Name, query.WIQL, null);
			Assert.False(adHoc.Equals(query));
			Assert.False(query.Equals(adHoc));
		}

		[Fact]
		public void FindsAWorkItemById()
		{
			TeamFoundationServer server = _standIn.Connect();
			WorkItem wi = server.FindWorkItem(1);
			Assert.Equal("Crash when saving a query with an empty name", wi.Title);
			Assert.Equal("Alpha", wi.Project.Name);
			Assert.Equal("Bug", wi.WIType.Name);
			Assert.Null(server.FindWorkItem(999));
		}

		[Fact]
		public void OpensEditsAndSavesAWorkItem()
		{
			WorkItem wi = _standIn.Connect().FindWorkItem(1);
			wi.Open(false);
			wi.Title = "Crash when saving a nameless query";
			Assert.True(wi.IsModified);
			Assert.True(wi.Save());
			// Item 1 starts with three revisions, so this save makes revision 4 and clears
			// IsModified.
			Assert.Equal(4, wi.Revision);
			Assert.False(wi.IsModified);
			// A separate connection reads the new title, so the save reached the server.
			Assert.Equal("Crash when saving a nameless query", _standIn.Connect().GetProject("Alpha").Queries.Single(q => q.Name == "Active Bugs").GetWorkItems()[0].Title);

			// A save that fails announces nothing.
			WorkItem former = wi.GetAtRevision(1);
			bool announced = false;
			former.WorkItemSaved += (sender, e) => announced = true;
			// Revision 1 is a read-only copy: saving it throws, and WorkItemSaved is not raised.
			Assert.Throws<InvalidOperationException>(() => former.Save());
			Assert.False(announced);
		}

		[Fact]
		public void SavesANewWorkItemOfAType()
		{
			Project alpha = _standIn.Connect().GetProject("Alpha");
			WorkItem wi = alpha.Types.Single(t => t.Name == "Task").NewWorkItem();
			Assert.True(wi.IsNew);
			wi.Title = "Write the release notes";
			Assert.True(wi.Save());
			Assert.Equal(15, wi.Id);
			Assert.Equal("Active", _standIn.Connect().FindWorkItem(15)["System.State"]);
		}

		[Fact]
		public void ASaveFromAStaleCopyResolvesTheConflict()
		{
			WorkItem wi = _standIn.Connect().FindWorkItem(1);
			wi.Open(false);

			// A second, independent store changes item 1 on the server after wi was opened, so
			// wi's next save meets a conflict.
			var other = new Microsoft.TeamFoundation.WorkItemTracking.Client.WorkItemStore(
				new Microsoft.TeamFoundation.Client.TeamFoundationServer(_standIn.Url.ToString(), null)).GetWorkItem(1);
			other.Title = "Title from the server";
			other["System.AssignedTo"] = "Carol Petit";
			other.Save();

			List<FieldConflictItem> conflicts = new List<FieldConflictItem>();
			// The handler records each conflicting field and keeps all local values.
			wi.FieldConflictResolving += (sender, e) => { conflicts.AddRange(e.Items); e.KeepAllLocal(); };
			wi.Title = "Local title";
			wi["Microsoft.VSTS.Common.Priority"] = 3;
			Assert.True(wi.Save());

			// Only Title was changed on both sides, so it is the single conflict; the server-only
			// AssignedTo and the local-only Priority both survive, and the two saves bring the
			// item from revision 3 to 5.
			FieldConflictItem conflict = Assert.Single(conflicts);
			Assert.Equal("System.Title", conflict.Definition.ReferenceName);
			Assert.Equal("Title from the server", conflict.ServerValue);
			Microsoft.TeamFoundation.WorkItemTracking.Client.WorkItem latest = other.Store.GetWorkItem(1);
			Assert.Equal(5, latest.Rev);
			Assert.Equal("Local title", latest.Title);
			Assert.Equal("Carol Petit", latest["System.AssignedTo"]);
			Assert.Equal(3, latest["Microsoft.VSTS.Common.Priority"]);
		}

		[Fact]
		public void ReadsRevisionsAndACopyAtARevision()
		{
			WorkItem wi = _standIn.Connect().FindWorkItem(1);
			List<Revision> revisions = wi.GetRevisionList();
			Assert.Equal(new[] { 1, 2, 3 }, revisions.Select(r => r.RevisionNumber).ToArray());
			Assert.True(revisions[0].ChangedDate < revisions[2].ChangedDate);
			Assert.Equal("Crash when saving a query", revisions[0].GetField("System.Title").Value);

			// The copy takes the title of revision 1 without changing wi, and GetAtRevision gives
			// a read-only item.
			WorkItem copy = wi.GetCopyAtRevision(revisions[0]);
			Assert.Equal("Crash when saving a query", copy.Title);
			Assert.Equal("Crash when saving a query with an empty name", wi.Title);
			Assert.True(wi.GetAtRevision(1).IsReadOnly);
		}

		[Fact]
		public void BuildsAreaAndIterationTrees()
		{
			Project alpha = _standIn.Connect().GetProject("Alpha");
			Node root = Assert.Single(alpha.AreaNodes);
			Assert.Equal("Alpha", root.Name);
			Assert.Equal(new[] { "UI", "Server" }, root.ChildNodes.Select(n => n.Name).ToArray());
			// Find searches the whole tree by id, and a path joins the names from the root with
			// backslashes.
			Node forms = Node.Find(alpha.AreaNodes, 103);
			Assert.Equal("Alpha\\UI\\Forms", forms.Path);
			Assert.True(forms.IsUnder(root.ChildNodes[0]));
			Assert.Equal("Sprint 2", alpha.GetIterationNodeFromId(113).Name);

			WorkItem wi = _standIn.Connect().FindWorkItem(1);
			// Item 1 lies in area 103, the node found above.
			Assert.Equal(forms.Path, wi.Area.Path);
		}
	}
}
