using System;

using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Valsato.TrayApp.Model
{
    /// <summary>
    /// Identifies a work item by its numeric id plus the TPCModel it belongs to, so equal ids under
    /// different models stay distinct.
    /// </summary>
    class WorkItemModelId : IEquatable<WorkItemModelId>
    {
        public int Id { get; private set; }
        public TPCModel TPCModel { get; private set; }
        
        public WorkItemModelId(int id, TPCModel tpcModel)
        {
            // Rejecting null here lets Equals and GetHashCode read TPCModel.Uri without checks.
            if (tpcModel == null)
            {
                throw new ArgumentNullException("tpcModel", "tpcModel is null.");
            }

            Id = id;
            TPCModel = tpcModel;
        }

        public bool Equals(WorkItemModelId other)
        {
            if (other == null)
            {
                return false;
            }

            // Compares TPCModel by Uri only, so separate TPCModel objects with the same Uri count
            // as equal.
            return other.Id == this.Id && other.TPCModel.Uri == this.TPCModel.Uri;
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as WorkItemModelId);
        }

        public override int GetHashCode()
        {
            // Uses only Id and Uri, the same values Equals compares.
            return (this.Id ^ this.TPCModel.Uri.GetHashCode());
        }
    }
}
