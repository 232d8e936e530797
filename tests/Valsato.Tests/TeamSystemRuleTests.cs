/*
 * Checks the rules that Valsato.TeamSystem jobs rest on: which assemblies the Resolver loads, the
 * message Validate builds, the status Diff gives each item, and that one server connection hands
 * out a single WorkItem object per item.
 */
using System;
using System.Linq;
using Valsato.TeamSystem;
using Valsato.TeamSystem.Collections;
using Xunit;

namespace Valsato.Tests
{
	/// <summary>
	/// The rules the Valsato.TeamSystem jobs rest on.
	/// </summary>
	public class TeamSystemRuleTests : IDisposable
	{
		readonly StandInServer _standIn = new StandInServer();

		public void Dispose()
		{
			_standIn.Dispose();
		}

		[Fact]
		public void TheResolverFindsTeamExplorerAndItsAssemblies()
		{
			Resolver.Init(TFSVersion.TFS2008);
			Assert.True(Resolver.Instance.IsTeamExplorerInstalled);
			Assert.Equal("Microsoft.TeamFoundation.Client", Resolver.Instance.LoadTFSAssembly("Microsoft.TeamFoundation.Client").GetName().Name);
			// A name that is not a Team Foundation assembly gives null rather than some other
			// assembly.
			Assert.Null(Resolver.Instance.LoadTFSAssembly("System.Xml"));
		}

		[Fact]
		public void ValidateNamesEachInvalidField()
		{
			WorkItem wi = _standIn.Connect().GetProject("Alpha").Types.Single(t => t.Name == "Bug").NewWorkItem();
			string message;
			Assert.False(wi.Validate(out message));
			// Each invalid field is named as "Field 'name': reason" and the parts are joined by ";
			// "; a new bug starts with both Title and Priority empty.
			Assert.Equal("Field 'Title': Field must not be empty; Field 'Priority': Field must not be empty", message);

			wi.Title = "A bug";
			wi["Microsoft.VSTS.Common.Priority"] = 9;
			wi["System.AreaId"] = "not a number";
			Assert.False(wi.Validate(out message));
			// A priority of 9 is outside the allowed values and a text area id has the wrong type;
			// Save then returns false rather than throwing.
			Assert.Equal("Field 'Area ID': Invalid type; Field 'Priority': Invalid value", message);
			Assert.False(wi.Save());

			wi["Microsoft.VSTS.Common.Priority"] = 2;
			wi["System.AreaId"] = 102;
			Assert.True(wi.Validate(out message));
			// A valid item gives an empty message, not null.
			Assert.Equal(string.Empty, message);
		}

		[Fact]
		public void DiffGivesTheStatusOfEachItem()
		{
			TeamFoundationServer server = _standIn.Connect();
			WorkItem a = server.FindWorkItem(1), b = server.FindWorkItem(2), c = server.FindWorkItem(3);
			// Diff takes the old collection first: a is in both (None), b only in the old one
			// (Deleted, yet still listed), c only in the new one (Added).
			WorkItemCollection diff = WorkItemCollection.Diff(new WorkItemCollection(new[] { a, b }), new WorkItemCollection(new[] { a, c }));
			Assert.Equal(WorkItemCollectionStatus.None, diff.GetStatus(a));
			Assert.Equal(WorkItemCollectionStatus.Deleted, diff.GetStatus(b));
			Assert.Equal(WorkItemCollectionStatus.Added, diff.GetStatus(c));

			WorkItem older = a.GetAtRevision(2);
			diff = WorkItemCollection.Diff(new WorkItemCollection(new[] { older }), new WorkItemCollection(new[] { a }));
			// The same item at an older revision counts as one item marked Modified, and the
			// result holds the newer object a.
			Assert.Same(a, Assert.Single(diff));
			Assert.Equal(WorkItemCollectionStatus.Modified, diff.GetStatus(a));
		}

		[Fact]
		public void OneWrapperStandsForOneItemWhileItLives()
		{
			TeamFoundationServer server = _standIn.Connect();
			WorkItem first = server.FindWorkItem(4);
			// While first is alive, a second lookup and a query result both give back the same
			// object for item 4; only a detached clone is a new one.
			Assert.Same(first, server.FindWorkItem(4));
			Assert.Same(first, server.GetProject("Alpha").Queries.Single(q => q.Name == "All Work Items").GetWorkItems().Single(wi => wi.Id == 4));
			Assert.NotSame(first, first.GetDetachedClone());
		}
	}
}
