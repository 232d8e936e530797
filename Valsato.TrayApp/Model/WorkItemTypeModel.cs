using System;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Valsato.TrayApp.Model
{
    /// <summary>
    /// The WorkItemTypeModel class.
    /// </summary>
    internal class WorkItemTypeModel
    {
        /// <summary>
        /// The _type member.
        /// </summary>
        private WorkItemType _type;

        /// <summary>
        /// The _projectModel member.
        /// </summary>
        private ProjectModel _projectModel;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="WorkItemTypeModel" /> class.
        /// </summary>
        /// <param name="projectModel">
        /// The project model.
        /// </param>
        /// <param name="type">
        /// The type.
        /// </param> 
        public WorkItemTypeModel (ProjectModel projectModel, WorkItemType type)
        {
            // Arguments are stored as given; a null type only fails later when Name or Description
            // is read.
            _type = type;
            _projectModel = projectModel;
        }

        /// <summary>
        /// Gets the Name property.
        /// </summary>
        public string Name
        {
            get
            {
                return _type.Name;
            }
        }

        /// <summary>
        /// Gets the Description property.
        /// </summary>
        public string Description
        {
            get
            {
                return _type.Description;
            }
        }

        /// <summary>
        /// Gets the Type property.
        /// </summary>
        internal WorkItemType Type
        {
            get
            {
                return _type;
            }
        }

        /// <summary>
        /// Gets the ProjectModel property.
        /// </summary>
        public ProjectModel ProjectModel
        {
            get
            {
                return _projectModel;
            }
        }
    }
}
