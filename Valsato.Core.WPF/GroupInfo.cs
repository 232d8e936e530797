/*
 * Named group with a color and a state-entry list that starts empty, so entries can be appended
 * right away.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace Valsato.Core.WPF
{
    public class GroupInfo
    {
        public GroupInfo()
        {
            StateInfoList = new List<StateInfo>();
        }

        public string GroupName { get; set; }
    	public List<StateInfo> StateInfoList { get; set; }
    	public Color Color { get; set; }
    }
}
