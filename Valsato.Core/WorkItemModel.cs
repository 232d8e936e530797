/*
 * Keeps named models of work item field values for a server and project in the context's
 * configuration data, and builds new work items from them. A model row in WIModel is keyed by
 * server URI, project name and model name; its field values live in WIModelData rows as XAML text.
 * PopulateFields copies values from a work item into an in-memory dictionary, SaveModel replaces
 * the stored rows with that dictionary, and CreateWorkItem reads the stored values once and
 * assigns them to a new item of the model's type. A model with no stored row must get
 * PopulateFields before SaveModel, or the read fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Windows.Markup;
using System.Windows;

namespace Valsato.Core
{
    public class WorkItemModel
    {
        private string _modelName;
        private string _workItemTypeName;
        private TeamSystem.Project _project;
        /// <summary>
        /// Null until filled; field name to the value assigned to the work item's field of that
        /// name.
        /// </summary>
        private Dictionary<string, object> _fieldDictionary;
        private bool _newModel;
        private Context _context;

        public static WorkItemModel NewModel(Context context, TeamSystem.Project project, TeamSystem.WorkItemType type, string modelName)
        {
            return new WorkItemModel(context, project, type, modelName, true);
        }

        public static WorkItemModel NewModel(Context context, TeamSystem.Project project, string type, string modelName)
        {
            return new WorkItemModel(context, project, type, modelName, true);
        }

        /// <summary>
        /// An empty type or model name is rejected like a null one.
        /// </summary>
        private WorkItemModel(Context context, TeamSystem.Project project, string workItemType, string modelName, bool isNew)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            if (project == null)
                throw new ArgumentNullException("project");
            if (String.IsNullOrEmpty(workItemType))
                throw new ArgumentNullException("workItemType");
            if (String.IsNullOrEmpty(modelName))
                throw new ArgumentNullException("modelName");

            _context = context;
            _project = project;
            _workItemTypeName = workItemType;
            _modelName = modelName;
            _newModel = isNew;
        }

        private WorkItemModel(Context context, TeamSystem.Project project, TeamSystem.WorkItemType type, string modelName, bool isNew)
            : this(context, project, type.Name, modelName, isNew)
        {

        }

        /// <summary>
        /// Null when the project has no type of this name, and CreateWorkItem then returns null.
        /// </summary>
        public TeamSystem.WorkItemType GetWorkItemType()
        {
            var typeEnum = from wiType in _project.Types where wiType.Name == _workItemTypeName select wiType;

            return (typeEnum.FirstOrDefault());
        }

        private void FillFieldDictionaryIfNeeded()
        {
            try
            {
                // Once filled, the dictionary is not read again, so later changes to the stored
                // rows are not seen by this instance.
                if (_fieldDictionary != null)
                    return;

                _fieldDictionary = new Dictionary<string, object>();


                var row = GetModelRow(_context);
                // A model never saved has no row, so reading it fails here; PopulateFields fills
                // the dictionary without this path.
                if (row == null)
                    throw new Exception("Configuration consistancy error");

                var fieldDatas = row.GetWIModelDataRows();
                foreach (var field in fieldDatas)
                {
                    if (field.FieldName == null || field.FieldName.Length == 0 || field.XmlData == null || field.XmlData.Length == 0)
                        throw new Exception("Configuration consistancy error");

                    var sr = new System.IO.StringReader(field.XmlData);
                    XmlReader reader = XmlReader.Create(sr, new XmlReaderSettings());
                    // Each value is rebuilt from its XAML text; a repeated field name makes Add
                    // throw, which the catch wraps like any other error.
                    var obj = XamlReader.Load(reader);
                    _fieldDictionary.Add(field.FieldName, obj);
                }
            }
            catch (Exception exc)
            {
                // A partly read model is read again on the next call.
                _fieldDictionary = null;
                throw new Exception("Error while reading model values", exc);
            }
        }

        public TeamSystem.WorkItem CreateWorkItem()
        {
            FillFieldDictionaryIfNeeded();
            var type = GetWorkItemType();
            if (type == null)
                return null;

            // The values are set on the new item in the dictionary's order, one indexer assignment
            // per field.
            var wiObject = type.NewWorkItem();
            foreach (var field in _fieldDictionary)
            {
                wiObject[field.Key] = field.Value;
            }

            return wiObject;
        }

        public void PopulateFields(TeamSystem.WorkItem workItem, IEnumerable<TeamSystem.WorkItemFieldDefinition> fields)
        {
            PopulateFields(workItem, from field in fields select field.Name);
        }

        public void PopulateFields(TeamSystem.WorkItem workItem, IEnumerable<String> fields)
        {
            // Replaces every in-memory value; a name listed twice makes Add throw partway, leaving
            // the dictionary partly filled.
            if (_fieldDictionary == null)
                _fieldDictionary = new Dictionary<string, object>();
            else
                _fieldDictionary.Clear();

            foreach (var fieldName in fields)
            {
                _fieldDictionary.Add(fieldName, workItem[fieldName]);
            }
        }

        public void SaveModel()
        {
            // The stored fields are read before their rows are replaced.
            FillFieldDictionaryIfNeeded();
            var row = GetModelRow(_context);

            if (row == null)
            {
                // Only a new row gets its key columns; an existing row keeps them and only its
                // type name changes.
                row = _context.Configuration.WIModel.NewWIModelRow();
                row.TFSUri = _project.Server.Uri.ToString();
                row.TFSProjectName = _project.Name;
                row.ModelName = _modelName;
                row.WITypeName = _workItemTypeName;
                _context.Configuration.WIModel.AddWIModelRow(row);
            }
            else
            {
                row.WITypeName = _workItemTypeName;
            }

            var fieldDatas = row.GetWIModelDataRows();
            foreach (var fieldData in fieldDatas)
            {
                // Every stored value of the model is removed before the dictionary is written, so
                // a field left out of the dictionary disappears from the model.
                fieldData.Delete();
            }


            foreach (var field in _fieldDictionary)
            {
                String value = XamlWriter.Save(field.Value);
                // Each value is written as XAML under the row's server, project and model name,
                // the key that GetModelRow and GetWIModelDataRows match.
                _context.Configuration.WIModelData.AddWIModelDataRow(row.TFSUri, row.TFSProjectName, row.ModelName, field.Key, value);
            }
            // Accepts the data set's changes, then hands it to the configured save action, if any.
            _context.SaveConfiguration();
        }

        private ConfigurationDataSet.WIModelRow GetModelRow(Context context)
        {
            // The server is compared by its URI string; the first matching row is returned, or
            // null.
            return (from modelData in context.Configuration.WIModel
                    where modelData.TFSUri == _project.Server.Uri.ToString()
                        && modelData.TFSProjectName == _project.Name
                        && modelData.ModelName == _modelName
                    select modelData).FirstOrDefault();
        }

        public static List<WorkItemModel> GetModels(Context context, TeamSystem.Project project)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            if (project == null)
                throw new ArgumentNullException("project");

            var modelEnum = from modelData in context.Configuration.WIModel
                            where modelData.TFSUri == project.Server.Uri.ToString()
                                && modelData.TFSProjectName == project.Name
                            orderby modelData.ModelName
                            select modelData;

            // Models read from the configuration are marked as not new; their field values are
            // read only when first needed.
            return modelEnum.Select(modelData => new WorkItemModel(context, project, modelData.WITypeName, modelData.ModelName, false)).ToList();
        }

        public static bool AllowCreateModel(Context context, TeamSystem.WorkItem wi)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            if (wi == null)
                throw new ArgumentNullException("wi");


            var projectEnum = from project in context.Configuration.ProjectTable
                              where project.TFSUri == wi.Project.Server.Uri.ToString()
                                  && project.TFSProjectName == wi.Project.Name
                              select project;

            // True when the item's server and project have a row in ProjectTable.
            return (projectEnum.Count() > 0);
        }

        public string Name
        {
            get
            {
                return _modelName;
            }
        }

        public string WorkItemType
        {
            get
            {
                return _workItemTypeName;
            }
        }
    }
}
