using System.Windows.Forms;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using Valsato.TeamSystem;
using Valsato.Core.Winform.Behaviors;
using Valsato.Core.Data.Extensions;
using Microsoft.TeamFoundation.Client;
using Valsato.Core.Util;

namespace Valsato.Core.Winform
{
    public static class ComponantConstantData
    {
        /// <summary>
        /// Category name shared by component properties, so they are grouped under one heading.
        /// </summary>
        public const string PropertyCategory = "Work Items";
    }
}
