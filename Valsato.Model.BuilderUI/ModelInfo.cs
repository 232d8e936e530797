/*
 * Builds an editable view of a Team Foundation project's work item types and their fields, and
 * turns it back into a ModelDefinition. BuildFromProject starts a new model with every type and
 * every non-computed field selected. BuildFromModelDefinition rebuilds the view from a saved
 * definition and the live project, so server metadata is current while saved choices are kept.
 * GenerateModelDefinition keeps only the selected types and fields. Class and property names made
 * on the fly drop every non-word character from the server name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valsato.Core;
using Valsato.TeamSystem;
using Valsato.Model.Generator;


namespace Valsato.Model.BuilderUI
{
    /// <summary>
    /// Contains model informations.
    /// </summary>
    class ModelInfo
    {
        /// <summary>
        /// Holds the string form of the server Uri; BuildFromModelDefinition finds the server by
        /// comparing this text exactly.
        /// </summary>
        public String Server { get; set; }

        public String Project { get; set; }

        public String Namespace { get; set; }

        /// <summary>
        /// One entry per work item type of the project, in the order project.Types yields them,
        /// whether selected or not.
        /// </summary>
        public List<WorkItemInfo> WIList { get; set; }

        /// <summary>
        /// Neither builder sets this, so a freshly built model shows as a new model until a file
        /// name is assigned.
        /// </summary>
        public string FileName { get; set; }

        public string DisplayString
        {
            get
            {
                // For example, a null or empty FileName gives "Model Builder - New model", and
                // "a.xml" gives "Model Builder - a.xml".
                return String.Format("Model Builder - {0}", (String.IsNullOrEmpty(FileName)) ? "New model" : FileName);
            }
        }

        /// <summary>
        /// Builds the model informations from the work item types of the project
        /// </summary>
        public static ModelInfo BuildFromProject(Project project)
        {
            // Namespace starts empty, and every type and field starts selected. Names are made
            // with the regex \W, so a type "Change Request" becomes class ChangeRequest and a
            // field "Created-By" becomes property CreatedBy.
            return new ModelInfo
                {
                    Project = project.Name,
                    Server = project.Server.Uri.ToString(),
                    Namespace = String.Empty,
                    WIList =
                        (from wit in project.Types
                         select
                            new WorkItemInfo
                            {
                                Selected = true,    // By default selected
                                ClassName = System.Text.RegularExpressions.Regex.Replace(wit.Name, @"\W", String.Empty),
                                WIType = wit,
                                PropertyInfoList = (from field in wit.Fields
                                                    where !field.IsComputed
                                                    select
                                                        new PropertyInfo
                                                        {
                                                            // Computed fields are filtered out above, so here
                                                            // this reduces to !field.IsEditable.
                                                            IsReadOnly = !field.IsEditable || field.IsComputed,
                                                            Name = field.Name,
                                                            ReferenceName = field.ReferenceName,
                                                            TypeName = field.FieldType.FullName,
                                                            PropertyName = System.Text.RegularExpressions.Regex.Replace(field.Name, @"\W", String.Empty),
                                                            Description = field.HelpText,
                                                            IsNotNull = false,  // By default, accept null
                                                            Selected = true
                                                        }).ToList()
                            }).ToList()
                };
        }

        /// <summary>
        /// Returns null when the saved server or project cannot be found, so callers must check the
        /// result. Types and fields that exist in the definition but no longer on the server are
        /// dropped, because both loops run over the server's lists.
        /// </summary>
        public static ModelInfo BuildFromModelDefinition(Context context, ModelDefinition definition)
        {
            // This is an ordinal string match against Uri.ToString(), so the stored text must
            // equal that form exactly; if several servers match, the first one wins.
            var srv =
                context.Servers.Where<TeamFoundationServer>(x => x.Uri.ToString() == definition.Server)
                .FirstOrDefault();

            if (srv == null)
            {
                return null;
            }

            var project =
                srv.Projects.Where(x => x.Name == definition.Project).FirstOrDefault();

            if (project == null)
            {
                return null;
            }

            var model = new ModelInfo()
            {
                Namespace = definition.Namespace,
                Project = definition.Project,
                Server = definition.Server,
                WIList = new List<WorkItemInfo>()
            };

            foreach (var wiType in project.Types)
            {
                WorkItemInfo wii = null;

                // If the definition lists the same work item type more than once, only the first
                // entry is used.
                var md = definition.ClassDefinitions.Where(mcd => mcd.WorkItemType == wiType.Name).FirstOrDefault();
                // Types missing from the definition are built as in BuildFromProject but left
                // unselected. Their non-computed fields stay selected, so if the user later
                // selects the type, all of those fields come with it.
                if (md == null)
                {
                    wii = new WorkItemInfo
                    {
                        Selected = false,

                        ClassName = System.Text.RegularExpressions.Regex.Replace(wiType.Name, @"\W", String.Empty),
                        WIType = wiType,
                        PropertyInfoList = (from field in wiType.Fields
                                            where !field.IsComputed
                                            select
                                                new PropertyInfo
                                                {
                                                    IsReadOnly = !field.IsEditable || field.IsComputed,
                                                    Name = field.Name,
                                                    ReferenceName = field.ReferenceName,
                                                    TypeName = field.FieldType.FullName,
                                                    PropertyName = System.Text.RegularExpressions.Regex.Replace(field.Name, @"\W", String.Empty),
                                                    Description = field.HelpText,
                                                    IsNotNull = false,  // By default, accept null
                                                    Selected = true
                                                }).ToList()
                    };
                }
                else
                {
                    // Type selected in definition
                    wii = new WorkItemInfo();
                    // The saved class name is used as is and is not rebuilt from the type name, so
                    // a renamed class is kept.
                    wii.Selected = true;

                    wii.ClassName = md.ClassName;
                    wii.WIType = wiType;
                    wii.PropertyInfoList = new List<PropertyInfo>();

                    // Unlike the other branch, this loop does not skip computed fields. They are
                    // listed here and marked read-only, and they are selected only if the
                    // definition names them.
                    foreach (var fieldDef in wiType.Fields)
                    {
                        PropertyInfo fi;

                        // Find the field definition by reference name
                        var frDef = md.FieldDefinitions.Where(fd => fd.ReferenceName == fieldDef.ReferenceName).FirstOrDefault();
                        // Fields are matched by ReferenceName rather than display Name, so a field
                        // whose display name changed on the server still matches its saved entry.
                        if (frDef == null)
                        {
                            // The field IS AVAILABLE in the project but NOT in the model
                            fi = new PropertyInfo
                            {
                                IsReadOnly = !fieldDef.IsEditable || fieldDef.IsComputed,
                                Name = fieldDef.Name,
                                ReferenceName = fieldDef.ReferenceName,
                                TypeName = fieldDef.FieldType.FullName,
                                PropertyName = System.Text.RegularExpressions.Regex.Replace(fieldDef.Name, @"\W", String.Empty),
                                Description = fieldDef.HelpText,
                                IsNotNull = false,  // By default, accept null
                                Selected = false
                            };
                        }
                        else
                        {
                            // PropertyName and IsNotNull come from the saved definition; the other
                            // attributes come from the server.
                            fi = new PropertyInfo
                            {
                                IsReadOnly = !fieldDef.IsEditable || fieldDef.IsComputed,
                                Name = fieldDef.Name,
                                ReferenceName = fieldDef.ReferenceName,
                                TypeName = fieldDef.FieldType.FullName,
                                PropertyName = frDef.PropertyName,
                                Description = fieldDef.HelpText,
                                IsNotNull = frDef.IsNotNull,
                                Selected = true
                            };
                        }

                        wii.PropertyInfoList.Add(fi);
                    }

                }

                // Every project type is added, selected or not, so the UI can offer all of them.
                model.WIList.Add(wii);
            }

            return model;
        }

        /// <summary>
        /// Only items with Selected true, and within them only fields with Selected true, are kept.
        /// A selected type whose fields are all unselected still gives a class with an empty
        /// FieldDefinitions array.
        /// </summary>
        public ModelDefinition GenerateModelDefinition()
        {
            return new ModelDefinition
            {
                Project = Project,
                Server = Server,
                Namespace = Namespace,
                ClassDefinitions = (from item in WIList
                                    where item.Selected
                                    select
                                      new ModelClassDefinition
                                      {
                                          // Description is read from WIType, so every selected
                                          // item must have WIType set; both builders always set
                                          // it.
                                          ClassName = item.ClassName,
                                          WorkItemType = item.WITypeName,
                                          Description = item.WIType.Description,
                                          FieldDefinitions = (from fieldInfo in item.PropertyInfoList
                                                              where fieldInfo.Selected == true
                                                              select
                                                                new ModelFieldDefinition
                                                                {
                                                                    // Each field is copied as is, including the ReadOnly
                                                                    // flag computed when the model was built, so changes
                                                                    // in server metadata show up only after the model is
                                                                    // rebuilt.
                                                                    IsReadOnly = fieldInfo.IsReadOnly,
                                                                    Name = fieldInfo.Name,
                                                                    ReferenceName = fieldInfo.ReferenceName,
                                                                    TypeName = fieldInfo.TypeName,
                                                                    Description = fieldInfo.Description,
                                                                    IsNotNull = fieldInfo.IsNotNull,
                                                                    PropertyName = fieldInfo.PropertyName
                                                                }).ToArray()
                                      }).ToArray()
            };

        }

    }
}
