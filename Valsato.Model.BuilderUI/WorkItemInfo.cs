using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Valsato.TeamSystem;

namespace Valsato.Model.BuilderUI
{
    /// <summary>
    /// A work item type of the model: whether a class is generated for it, under which name, and its
    /// properties.
    /// </summary>
    public class WorkItemInfo
    {
        private static readonly Regex Identifier = new Regex(@"^[A-Za-z_][A-Za-z0-9_]*$");

        public bool Selected { get; set; }
        public string ClassName { get; set; }
        public WorkItemType WIType { get; set; }
        public List<PropertyInfo> PropertyInfoList { get; set; }

        public string WITypeName
        {
            get { return WIType.Name; }
        }

        /// <summary>
        /// The class name and the names of the selected properties are identifiers, and no two
        /// properties share a name, whatever its case (Visual Basic ignores it).
        /// </summary>
        public bool IsValid
        {
            get
            {
                var names = PropertyInfoList.Where(property => property.Selected).Select(property => property.PropertyName ?? String.Empty).ToList();
                return Identifier.IsMatch(ClassName ?? String.Empty)
                    && names.All(name => Identifier.IsMatch(name))
                    && names.Distinct(StringComparer.OrdinalIgnoreCase).Count() == names.Count;
            }
        }
    }

    /// <summary>
    /// A field of a work item type, and the property generated for it when selected.
    /// </summary>
    public class PropertyInfo
    {
        public bool Selected { get; set; }
        public bool IsReadOnly { get; set; }
        public string Name { get; set; }
        public string ReferenceName { get; set; }
        public string TypeName { get; set; }
        public string PropertyName { get; set; }
        public string Description { get; set; }
        public bool IsNotNull { get; set; }
    }
}
