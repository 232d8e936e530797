/*
 * Builds an observable list of groups from a work item's revision history for data binding.
 * FillFromWorkItem walks the revisions in order and starts a new group whenever the chosen field's
 * value differs from the last group's name. A value that recurs later therefore opens a second
 * group with the same name and the same color. Within a group, a state entry is recorded each time
 * the state changes or a group starts. Each entry is colored along a green gradient by the order
 * in which its state name first appeared. Every fill clears the collection first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using Valsato.TeamSystem;

namespace Valsato.Core.WPF
{
	class StateInfoCollection : ObservableCollection<GroupInfo>
	{
	    /// <summary>
	    /// Group colors are handed out in turn to each distinct grouping value. After the fourth
	    /// value the index wraps and the colors repeat.
	    /// </summary>
	    private readonly Color[] STATE_COLOR_VALUES =
	                                                                                                                  	{
	                                                                                                                  		Color.FromRgb(226, 233, 152),
	                                                                                                                  		Color.FromRgb(186, 218, 235),
	                                                                                                                  		Color.FromRgb(235, 186, 187),
	                                                                                                                  		Color.FromRgb(204, 241, 160)
	                                                                                                                  	};
    	
    	/// <summary>
    	/// Ends of the state-entry gradient. EndColor is also the fallback whenever no gradient
    	/// position applies.
    	/// </summary>
    	private readonly Color StartColor = Color.FromRgb(163, 243, 175);
		private readonly Color EndColor = Color.FromRgb(40, 186, 62);
	

		private GroupInfo GetLastGroupInfo()
		{
			return Count == 0 ? null : this[Count - 1];
		}

		/// <summary>
		/// Reads the state, changer and reason fields and the change date. Color is left unset for
		/// the caller to assign.
		/// </summary>
		private static StateInfo CreateStateInfoFromRevision(Revision revision)
		{
			return new StateInfo()
					   {
						   Date = revision.ChangedDate.Value,
						   Name = revision.GetField("System.State").Value.ToString(),
						   Who = revision.GetField("System.ChangedBy").Value.ToString(),
						   Reason = revision.GetField("System.Reason").Value.ToString()
					   };
		}

		private static string GetValueInfoFromRevision(Revision revision, String referenceName)
		{
			return revision.GetField(referenceName).Value.ToString();
		}

		/// <summary>
		/// Linear interpolation from StartColor at position 0 to EndColor at position stateCount -
		/// 1, using integer division that truncates each channel. For example, position 1 of 3
		/// gives R = 163 + (-123 * 1 / 2) = 163 - 61 = 102, G = 215 and B = 119.
		/// </summary>
		public Color GetColor(int position, int stateCount)
		{
            // A count below two would divide by zero, and out-of-range positions fall outside the
            // gradient, so both get the end color.
            if (stateCount < 2 ||
                position >= stateCount || position < 0)
            {
            	return EndColor;
            }

            var deltaR = EndColor.R - StartColor.R;
            var deltaG = EndColor.G - StartColor.G;
            var deltaB = EndColor.B - StartColor.B;

			return Color.FromRgb((byte)(StartColor.R + deltaR * position / (stateCount - 1)),
							(byte)(StartColor.G + deltaG * position / (stateCount - 1)),
							(byte)(StartColor.B + deltaB * position / (stateCount - 1)));
		}
	    
		public void FillFromWorkItem(WorkItem workItem, string referenceName)
		{
			// The type's allowed states set the gradient length. When the type has no System.State
			// field, allowedValues stays null and every entry gets EndColor.
			WorkItemFieldDefinition stateFieldDef = workItem == null ? null : workItem.WIType.Fields.Where(field => field.ReferenceName == "System.State").FirstOrDefault();
			String[] allowedValues = null;
			List<string> enumStates = new List<string>();
			if (stateFieldDef != null)
			{
				allowedValues = stateFieldDef.GetAllowedValues<string>().ToArray();
			}
	    	// Maps each grouping value to its color, so a value that reappears after another group
	    	// keeps the color it was first given.
	    	var colorTable = new Dictionary<string, Color>();
			var colorIndex = 0;

			// Clearing happens before the null and IsNew checks, so a null or new work item leaves
			// the collection empty.
			Clear();
			if (workItem == null)
				return;

			if (workItem.IsNew)
				return;

			string previousState = null;
			foreach (Revision revision in workItem.GetRevisionList())
			{
				GroupInfo group = GetLastGroupInfo();
				var value = GetValueInfoFromRevision(revision, referenceName);
				string state = revision.GetField("System.State").Value.ToString();

				// Only the last group is compared, so just adjacent revisions merge: the values A,
				// B, A yield three groups.
				var firstTime = group == null || group.GroupName != value;

				if (firstTime)
				{
					group = new GroupInfo() {GroupName = value};
					Color color;
					if (!colorTable.TryGetValue(value, out color))
					{
						color = STATE_COLOR_VALUES[colorIndex];
						colorTable.Add(value, color);
						colorIndex = (colorIndex + 1)%STATE_COLOR_VALUES.Length;
					}
					group.Color = color;
					Add(group);
				}

				// previousState carries across groups. The firstTime test still gives each new
				// group an entry for its first revision, even when the state did not change.
				if (state != previousState || firstTime)
				{
					var info = CreateStateInfoFromRevision(revision);
					if (allowedValues != null)
					{
						// Position is the index of this state name in enumStates, which keeps the
						// order in which names were first seen, not their order in allowedValues.
						// If more distinct names appear than there are allowed values, the
						// position reaches the count and GetColor returns EndColor.
						int position = -1;
						for (int i = 0; i < enumStates.Count; i++)
						{
							if (info.Name == enumStates[i])
							{
								position = i;
								break;
							}
						}
						if (position == -1)
						{
							enumStates.Add(info.Name);
							position = enumStates.Count - 1;
						}
						info.Color = GetColor(position, allowedValues.Length);
					}
					else 
						info.Color = EndColor; 

					group.StateInfoList.Add(info);

					previousState = state;
				}
			}
		}
	}
}
