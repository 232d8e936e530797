/*
 * Holds one shared string constant, "Work Items", named as a property category.
 */
using System.Windows.Forms;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using Valsato.TeamSystem;
using Microsoft.TeamFoundation.Client;

namespace Valsato.Core.Winform
{
    public static class ComponantConstantData
    {
        public const string PropertyCategory = "Work Items";
    }
}
