using System.IO;
using System.Windows.Markup;

namespace Valsato.Model.Generator {
    /// <summary>
    /// A model of work item classes to generate, saved as XAML in a .wimd file: the server and team
    /// project it was built from, the namespace of the code and one class definition per work item type.
    /// </summary>
    public class ModelDefinition {
        public string Server { get; set; }
        public string Project { get; set; }
        public string Namespace { get; set; }
        public ModelClassDefinition[] ClassDefinitions { get; set; }

        /// <summary>
        /// Reads a model written by XamlWriter.Save; null when the XAML holds something else.
        /// </summary>
        public static ModelDefinition LoadFromStream(Stream s) {
            return XamlReader.Load(s) as ModelDefinition;
        }
    }

    /// <summary>
    /// One generated class: the work item type it wraps and the fields it shows as properties.
    /// </summary>
    public class ModelClassDefinition {
        public string ClassName { get; set; }
        public string WorkItemType { get; set; }
        public string Description { get; set; }
        public ModelFieldDefinition[] FieldDefinitions { get; set; }
    }

    /// <summary>
    /// One generated property: the work item field it reads and writes.
    /// </summary>
    public class ModelFieldDefinition {
        public string Name { get; set; }
        public string ReferenceName { get; set; }
        /// <summary>
        /// The field's type, e.g. System.Int32.
        /// </summary>
        public string TypeName { get; set; }
        public string PropertyName { get; set; }
        public bool IsReadOnly { get; set; }
        /// <summary>
        /// False makes a value type nullable.
        /// </summary>
        public bool IsNotNull { get; set; }
        public string Description { get; set; }
    }
}
