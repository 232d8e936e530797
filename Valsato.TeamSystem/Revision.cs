using System;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Valsato.TeamSystem
{
	/// <summary>
	/// Represent a revision of a work item
	/// </summary>
	public sealed class Revision
	{

		private Microsoft.TeamFoundation.WorkItemTracking.Client.Revision _revision;
		private WorkItem _wi;

		internal Revision(Microsoft.TeamFoundation.WorkItemTracking.Client.Revision revision, WorkItem wi)
		{
			_revision = revision;
			_wi = wi;
		}

		/// <summary>
		/// Gets the time tag for the revision
		/// </summary>
		public string TimeTag
		{
			get { return _revision.GetTagLine(); }
		}

		/// <summary>
		/// Index of the revision (from 1 to Count)
		/// </summary>
		public int Index
		{
			get { return _revision.Index; }
		}

		/// <summary>
		/// Gets the revision number
        /// <remarks>Revision id work item's field</remarks>
		/// </summary>
        public int RevisionNumber
        {
            get
            {
                // Gives -1 when the field is missing or its value is not a boxed int, null
                // included.
                try
                {
                    Field field = _revision.Fields["System.Rev"];
                    if (field == null)
                        return -1;
                    return (int)field.Value;
                }
                catch
                { return -1; }
            }
        }

		/// <summary>
		/// Gets the date of modification of this revision
		/// </summary>
        public DateTime? ChangedDate
        {
            get
            {
                // Gives null when the field is missing or its value is not a DateTime.
                try
                {
                    Field field = _revision.Fields["System.ChangedDate"];
                    if (field == null)
                        return null;
                    return (DateTime)field.Value;
                }
                catch
                { return null; }
            }
        }

        /// <summary>
        /// Gets the TFS revision
        /// </summary>
        internal Microsoft.TeamFoundation.WorkItemTracking.Client.Revision TFSRevision
        {
            get { return _revision; }
        }

        /// <summary>
        /// Gets a field by its name (in the revision content)
        /// </summary>
        /// <param name="fieldName">Reference name of the field</param>
        /// <returns>Field object or NULL if field was not found</returns>
        public WorkItemField GetField(string fieldName)
        {
            // Not wrapped in try, so exceptions from the indexer reach the caller; only a null
            // result maps to null.
            Microsoft.TeamFoundation.WorkItemTracking.Client.Field field = _revision.Fields[fieldName];
            if (field == null)
                return null;
            // The wrapper is tied to the owning work item, not to the revision.
            return new WorkItemField(_wi, field);
        }
    }
}
