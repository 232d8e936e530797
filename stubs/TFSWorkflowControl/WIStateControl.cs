// Stand-in for the third-party TFSWorkflowControl (TFSWorkflowControl.TeamExplorer.WPF.WIStateControl
// and TFSWorkflowControl.Common.Option), which cannot be had: a plain control showing the state of
// the work item it is given. Valsato.Core.WPF's WIStateControl does the same job on a
// Valsato.TeamSystem.WorkItem, not on the TFS WorkItem that the tray program hands over. Not third-party code.
using System.Windows.Controls;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace TFSWorkflowControl.Common
{
	/// <summary>Display options of the state control; the stand-in has none.</summary>
	public class Option
	{
	}
}

namespace TFSWorkflowControl.TeamExplorer.WPF
{
	public class WIStateControl : UserControl
	{
		readonly TextBlock _text = new TextBlock();

		public WIStateControl()
		{
			Content = _text;
		}

		public WorkItem WorkItem { get; set; }

		public TFSWorkflowControl.Common.Option OptionData { get; set; }

		/// <summary>Shows the state of the current work item (nothing without one).</summary>
		public void Refresh()
		{
			_text.Text = WorkItem == null ? string.Empty : "State: " + WorkItem["System.State"];
		}
	}
}
