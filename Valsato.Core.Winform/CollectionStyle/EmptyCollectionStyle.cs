/*
 * Provides a style named "No Style" that passes the collection source through unchanged and
 * supplies no background painter.
 */
using Valsato.TeamSystem.Collections;
using Valsato.Core.Data;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Valsato.Core.Winform.CollectionStyle
{
    public sealed class EmptyCollectionStyle : CollectionStyleBase
    {
        public EmptyCollectionStyle()
            : base("No Style")
        {
        }


        public override IWorkItemListBackgroundPainter GetBackgroundPainter()
        {
            // No painter object is created for this style.
            return null;
        }

        public override WorkItemCollectionSource GetWorkItemCollectionSource(WorkItemCollectionSource source)
        {
            return source;
        }
    }
}
