/*
 * Defines a style that wraps a work item collection source in a diff source and colors each work
 * item by its status in a collection. Added, modified and deleted each map to a settable color,
 * and any other status gets no color. The painter keeps a reference to the style and reads its
 * colors on each call, so later color changes reach it. Initialize must run before GetBackground,
 * which otherwise calls GetStatus on a null collection.
 */
using System;
using Valsato.TeamSystem;
using Valsato.TeamSystem.Collections;
using Valsato.Core.Data;
using System.Drawing;

namespace Valsato.Core.Winform.CollectionStyle
{
    public class RefreshDiffCollectionStyle : CollectionStyleBase
    {
        public Color WIAddedColor { get; set; }
        public Color WIRemovedColor { get; set; }
        public Color WIModifiedColor { get; set; }

        public RefreshDiffCollectionStyle()
            : base("Diff on refresh")
        {
            // FromArgb takes alpha first, and alpha is zero in all three defaults.
            WIAddedColor = Color.FromArgb(0, 217, 255, 232);
            WIRemovedColor = Color.FromArgb(0, 253, 243, 191);
            WIModifiedColor = Color.FromArgb(0, 252, 207, 207);
        }

        public override IWorkItemListBackgroundPainter GetBackgroundPainter()
        {
            return new Painter(this);
        }

        public override WorkItemCollectionSource GetWorkItemCollectionSource(WorkItemCollectionSource source)
        {
            return new WorkItemCollectionDiffSource(source);
        }

        class Painter : IWorkItemListBackgroundPainter
        {
            private RefreshDiffCollectionStyle _style;
            private WorkItemCollection _collection;

            public Painter(RefreshDiffCollectionStyle style)
            {
                if (style == null)
                    throw new ArgumentNullException("style");

                _style = style;
            }

            #region IWorkItemListBackgroundPainter Members

            public void Initialize(WorkItemCollection collection)
            {
                if (collection == null)
                    throw new ArgumentNullException("collection");
                _collection = collection;
            }

            public Color? GetBackground(WorkItem workItem)
            {
                // The status comes from the collection passed to Initialize, not from the work
                // item itself.
                WorkItemCollectionStatus status = _collection.GetStatus(workItem);
                switch (status)
                {
                    case WorkItemCollectionStatus.Added:
                        return _style.WIAddedColor;
                    case WorkItemCollectionStatus.Modified:
                        return _style.WIModifiedColor;
                    case WorkItemCollectionStatus.Deleted:
                        return _style.WIRemovedColor;
                    default:
                        // Any other status yields null, meaning no background color is given.
                        return null;
                }
            }

            #endregion
        }
    }
}
