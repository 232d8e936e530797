// Typed DataSet of the Valsato configuration, written by hand in the generated style with the members its callers use.
//------------------------------------------------------------------------------
// Tables: TPC and Project (Configuration/), BoolParameter, IntParameter and StringParameter
// (keyed on Group and Key, read through row["Value"]), ProjectTable with its QueryTable and
// WITypeTable children (the Valsato program's menus), WIModel with its WIModelData children (WorkItemModel).
//------------------------------------------------------------------------------

#pragma warning disable 1591

namespace Valsato.Core {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.ComponentModel.ToolboxItem(true)]
    public partial class ConfigurationDataSet : global::System.Data.DataSet {
        
        private TPCDataTable tableTPC;
        
        private ProjectDataTable tableProject;
        
        private BoolParameterDataTable tableBoolParameter;
        
        private IntParameterDataTable tableIntParameter;
        
        private StringParameterDataTable tableStringParameter;
        
        private ProjectTableDataTable tableProjectTable;
        
        private QueryTableDataTable tableQueryTable;
        
        private WITypeTableDataTable tableWITypeTable;
        
        private WIModelDataTable tableWIModel;
        
        private WIModelDataDataTable tableWIModelData;
        
        public ConfigurationDataSet() {
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }
        
        public TPCDataTable TPC {
            get {
                return this.tableTPC;
            }
        }
        
        public ProjectDataTable Project {
            get {
                return this.tableProject;
            }
        }
        
        public BoolParameterDataTable BoolParameter {
            get {
                return this.tableBoolParameter;
            }
        }
        
        public IntParameterDataTable IntParameter {
            get {
                return this.tableIntParameter;
            }
        }
        
        public StringParameterDataTable StringParameter {
            get {
                return this.tableStringParameter;
            }
        }
        
        public ProjectTableDataTable ProjectTable {
            get {
                return this.tableProjectTable;
            }
        }
        
        public QueryTableDataTable QueryTable {
            get {
                return this.tableQueryTable;
            }
        }
        
        public WITypeTableDataTable WITypeTable {
            get {
                return this.tableWITypeTable;
            }
        }
        
        public WIModelDataTable WIModel {
            get {
                return this.tableWIModel;
            }
        }
        
        public WIModelDataDataTable WIModelData {
            get {
                return this.tableWIModelData;
            }
        }
        
        private void InitClass() {
            this.DataSetName = "ConfigurationDataSet";
            this.Prefix = "";
            this.Namespace = "http://tempuri.org/ConfigurationDataSet.xsd";
            this.EnforceConstraints = true;
            this.tableTPC = new TPCDataTable();
            base.Tables.Add(this.tableTPC);
            this.tableProject = new ProjectDataTable();
            base.Tables.Add(this.tableProject);
            this.tableBoolParameter = new BoolParameterDataTable();
            base.Tables.Add(this.tableBoolParameter);
            this.tableIntParameter = new IntParameterDataTable();
            base.Tables.Add(this.tableIntParameter);
            this.tableStringParameter = new StringParameterDataTable();
            base.Tables.Add(this.tableStringParameter);
            this.tableProjectTable = new ProjectTableDataTable();
            base.Tables.Add(this.tableProjectTable);
            this.tableQueryTable = new QueryTableDataTable();
            base.Tables.Add(this.tableQueryTable);
            this.tableWITypeTable = new WITypeTableDataTable();
            base.Tables.Add(this.tableWITypeTable);
            this.tableWIModel = new WIModelDataTable();
            base.Tables.Add(this.tableWIModel);
            this.tableWIModelData = new WIModelDataDataTable();
            base.Tables.Add(this.tableWIModelData);
            // Each relation also creates its foreign key constraint (cascading deletes).
            this.Relations.Add(new global::System.Data.DataRelation("TPC_Project", new global::System.Data.DataColumn[] {
                            this.tableTPC.UriColumn}, new global::System.Data.DataColumn[] {
                            this.tableProject.TPCUriColumn}, true));
            this.Relations.Add(new global::System.Data.DataRelation("ProjectTable_QueryTable", new global::System.Data.DataColumn[] {
                            this.tableProjectTable.TFSUriColumn,
                            this.tableProjectTable.TFSProjectNameColumn}, new global::System.Data.DataColumn[] {
                            this.tableQueryTable.TFSUriColumn,
                            this.tableQueryTable.TFSProjectNameColumn}, true));
            this.Relations.Add(new global::System.Data.DataRelation("ProjectTable_WITypeTable", new global::System.Data.DataColumn[] {
                            this.tableProjectTable.TFSUriColumn,
                            this.tableProjectTable.TFSProjectNameColumn}, new global::System.Data.DataColumn[] {
                            this.tableWITypeTable.TFSUriColumn,
                            this.tableWITypeTable.TFSProjectNameColumn}, true));
            this.Relations.Add(new global::System.Data.DataRelation("WIModel_WIModelData", new global::System.Data.DataColumn[] {
                            this.tableWIModel.TFSUriColumn,
                            this.tableWIModel.TFSProjectNameColumn,
                            this.tableWIModel.ModelNameColumn}, new global::System.Data.DataColumn[] {
                            this.tableWIModelData.TFSUriColumn,
                            this.tableWIModelData.TFSProjectNameColumn,
                            this.tableWIModelData.ModelNameColumn}, true));
        }
        
        public partial class TPCDataTable : global::System.Data.TypedTableBase<TPCRow> {
            
            private global::System.Data.DataColumn columnUri;
            
            private global::System.Data.DataColumn columnAutoConnect;
            
            internal TPCDataTable() {
                this.TableName = "TPC";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            internal global::System.Data.DataColumn UriColumn {
                get {
                    return this.columnUri;
                }
            }
            
            internal global::System.Data.DataColumn AutoConnectColumn {
                get {
                    return this.columnAutoConnect;
                }
            }
            
            public TPCRow AddTPCRow(string uri, bool autoConnect) {
                TPCRow rowTPCRow = ((TPCRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {
                        uri,
                        autoConnect};
                rowTPCRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowTPCRow);
                return rowTPCRow;
            }
            
            public TPCRow FindByUri(string Uri) {
                return ((TPCRow)(this.Rows.Find(new object[] {
                            Uri})));
            }
            
            private void InitClass() {
                this.columnUri = new global::System.Data.DataColumn("Uri", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUri);
                this.columnAutoConnect = new global::System.Data.DataColumn("AutoConnect", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAutoConnect);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("TPCKey", new global::System.Data.DataColumn[] {
                                this.columnUri}, true));
                this.columnAutoConnect.DefaultValue = ((bool)(false));
            }
            
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new TPCRow(builder);
            }
            
            protected override global::System.Type GetRowType() {
                return typeof(TPCRow);
            }
        }
        
        public partial class ProjectDataTable : global::System.Data.TypedTableBase<ProjectRow> {
            
            private global::System.Data.DataColumn columnName;
            
            private global::System.Data.DataColumn columnTPCUri;
            
            private global::System.Data.DataColumn columnIsFavorite;
            
            private global::System.Data.DataColumn columnIsIgnored;
            
            private global::System.Data.DataColumn columnAlias;
            
            internal ProjectDataTable() {
                this.TableName = "Project";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            internal global::System.Data.DataColumn NameColumn {
                get {
                    return this.columnName;
                }
            }
            
            internal global::System.Data.DataColumn TPCUriColumn {
                get {
                    return this.columnTPCUri;
                }
            }
            
            internal global::System.Data.DataColumn IsFavoriteColumn {
                get {
                    return this.columnIsFavorite;
                }
            }
            
            internal global::System.Data.DataColumn IsIgnoredColumn {
                get {
                    return this.columnIsIgnored;
                }
            }
            
            internal global::System.Data.DataColumn AliasColumn {
                get {
                    return this.columnAlias;
                }
            }
            
            public ProjectRow AddProjectRow(string name, TPCRow parentTPCRowByTPC_Project, bool isFavorite, bool isIgnored, string alias) {
                ProjectRow rowProjectRow = ((ProjectRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {
                        name,
                        null,
                        isFavorite,
                        isIgnored,
                        alias};
                if ((parentTPCRowByTPC_Project != null)) {
                    columnValuesArray[1] = parentTPCRowByTPC_Project[0];
                }
                rowProjectRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowProjectRow);
                return rowProjectRow;
            }
            
            private void InitClass() {
                this.columnName = new global::System.Data.DataColumn("Name", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnName);
                this.columnTPCUri = new global::System.Data.DataColumn("TPCUri", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTPCUri);
                this.columnIsFavorite = new global::System.Data.DataColumn("IsFavorite", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnIsFavorite);
                this.columnIsIgnored = new global::System.Data.DataColumn("IsIgnored", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnIsIgnored);
                this.columnAlias = new global::System.Data.DataColumn("Alias", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAlias);
                this.columnIsFavorite.DefaultValue = ((bool)(false));
                this.columnIsIgnored.DefaultValue = ((bool)(false));
            }
            
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new ProjectRow(builder);
            }
            
            protected override global::System.Type GetRowType() {
                return typeof(ProjectRow);
            }
        }
        
        /// <summary>
        /// Parameters are read and written untyped: Rows.Find(new object[] {group, key}),
        /// Rows.Add(group, key, value) and row["Value"].
        /// </summary>
        public partial class BoolParameterDataTable : global::System.Data.TypedTableBase<BoolParameterRow> {
            
            private global::System.Data.DataColumn columnGroup;
            
            private global::System.Data.DataColumn columnKey;
            
            private global::System.Data.DataColumn columnValue;
            
            internal BoolParameterDataTable() {
                this.TableName = "BoolParameter";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            private void InitClass() {
                this.columnGroup = new global::System.Data.DataColumn("Group", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnGroup);
                this.columnKey = new global::System.Data.DataColumn("Key", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnKey);
                this.columnValue = new global::System.Data.DataColumn("Value", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnValue);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("BoolParameterKey", new global::System.Data.DataColumn[] {
                                this.columnGroup,
                                this.columnKey}, true));
            }
            
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new BoolParameterRow(builder);
            }
            
            protected override global::System.Type GetRowType() {
                return typeof(BoolParameterRow);
            }
        }
        
        public partial class IntParameterDataTable : global::System.Data.TypedTableBase<IntParameterRow> {
            
            private global::System.Data.DataColumn columnGroup;
            
            private global::System.Data.DataColumn columnKey;
            
            private global::System.Data.DataColumn columnValue;
            
            internal IntParameterDataTable() {
                this.TableName = "IntParameter";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            private void InitClass() {
                this.columnGroup = new global::System.Data.DataColumn("Group", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnGroup);
                this.columnKey = new global::System.Data.DataColumn("Key", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnKey);
                this.columnValue = new global::System.Data.DataColumn("Value", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnValue);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("IntParameterKey", new global::System.Data.DataColumn[] {
                                this.columnGroup,
                                this.columnKey}, true));
            }
            
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new IntParameterRow(builder);
            }
            
            protected override global::System.Type GetRowType() {
                return typeof(IntParameterRow);
            }
        }
        
        public partial class StringParameterDataTable : global::System.Data.TypedTableBase<StringParameterRow> {
            
            private global::System.Data.DataColumn columnGroup;
            
            private global::System.Data.DataColumn columnKey;
            
            private global::System.Data.DataColumn columnValue;
            
            internal StringParameterDataTable() {
                this.TableName = "StringParameter";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            private void InitClass() {
                this.columnGroup = new global::System.Data.DataColumn("Group", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnGroup);
                this.columnKey = new global::System.Data.DataColumn("Key", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnKey);
                this.columnValue = new global::System.Data.DataColumn("Value", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnValue);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("StringParameterKey", new global::System.Data.DataColumn[] {
                                this.columnGroup,
                                this.columnKey}, true));
            }
            
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new StringParameterRow(builder);
            }
            
            protected override global::System.Type GetRowType() {
                return typeof(StringParameterRow);
            }
        }
        
        public partial class ProjectTableDataTable : global::System.Data.TypedTableBase<ProjectTableRow> {
            
            private global::System.Data.DataColumn columnTFSUri;
            
            private global::System.Data.DataColumn columnTFSProjectName;
            
            private global::System.Data.DataColumn columnName;
            
            private global::System.Data.DataColumn columnFilterQueries;
            
            private global::System.Data.DataColumn columnFilterWorkItems;
            
            private global::System.Data.DataColumn columnQueryTreeSeparator;
            
            internal ProjectTableDataTable() {
                this.TableName = "ProjectTable";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            internal global::System.Data.DataColumn TFSUriColumn {
                get {
                    return this.columnTFSUri;
                }
            }
            
            internal global::System.Data.DataColumn TFSProjectNameColumn {
                get {
                    return this.columnTFSProjectName;
                }
            }
            
            internal global::System.Data.DataColumn NameColumn {
                get {
                    return this.columnName;
                }
            }
            
            internal global::System.Data.DataColumn FilterQueriesColumn {
                get {
                    return this.columnFilterQueries;
                }
            }
            
            internal global::System.Data.DataColumn FilterWorkItemsColumn {
                get {
                    return this.columnFilterWorkItems;
                }
            }
            
            internal global::System.Data.DataColumn QueryTreeSeparatorColumn {
                get {
                    return this.columnQueryTreeSeparator;
                }
            }
            
            private void InitClass() {
                this.columnTFSUri = new global::System.Data.DataColumn("TFSUri", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTFSUri);
                this.columnTFSProjectName = new global::System.Data.DataColumn("TFSProjectName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTFSProjectName);
                this.columnName = new global::System.Data.DataColumn("Name", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnName);
                this.columnFilterQueries = new global::System.Data.DataColumn("FilterQueries", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnFilterQueries);
                this.columnFilterWorkItems = new global::System.Data.DataColumn("FilterWorkItems", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnFilterWorkItems);
                this.columnQueryTreeSeparator = new global::System.Data.DataColumn("QueryTreeSeparator", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnQueryTreeSeparator);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("ProjectTableKey", new global::System.Data.DataColumn[] {
                                this.columnTFSUri,
                                this.columnTFSProjectName}, true));
                this.columnFilterQueries.DefaultValue = ((bool)(false));
                this.columnFilterWorkItems.DefaultValue = ((bool)(false));
            }
            
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new ProjectTableRow(builder);
            }
            
            protected override global::System.Type GetRowType() {
                return typeof(ProjectTableRow);
            }
        }
        
        public partial class QueryTableDataTable : global::System.Data.TypedTableBase<QueryTableRow> {
            
            private global::System.Data.DataColumn columnTFSUri;
            
            private global::System.Data.DataColumn columnTFSProjectName;
            
            private global::System.Data.DataColumn columnQueryName;
            
            private global::System.Data.DataColumn columnIsTeamQuery;
            
            internal QueryTableDataTable() {
                this.TableName = "QueryTable";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            internal global::System.Data.DataColumn TFSUriColumn {
                get {
                    return this.columnTFSUri;
                }
            }
            
            internal global::System.Data.DataColumn TFSProjectNameColumn {
                get {
                    return this.columnTFSProjectName;
                }
            }
            
            internal global::System.Data.DataColumn QueryNameColumn {
                get {
                    return this.columnQueryName;
                }
            }
            
            internal global::System.Data.DataColumn IsTeamQueryColumn {
                get {
                    return this.columnIsTeamQuery;
                }
            }
            
            private void InitClass() {
                this.columnTFSUri = new global::System.Data.DataColumn("TFSUri", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTFSUri);
                this.columnTFSProjectName = new global::System.Data.DataColumn("TFSProjectName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTFSProjectName);
                this.columnQueryName = new global::System.Data.DataColumn("QueryName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnQueryName);
                this.columnIsTeamQuery = new global::System.Data.DataColumn("IsTeamQuery", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnIsTeamQuery);
                this.columnIsTeamQuery.DefaultValue = ((bool)(false));
            }
            
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new QueryTableRow(builder);
            }
            
            protected override global::System.Type GetRowType() {
                return typeof(QueryTableRow);
            }
        }
        
        public partial class WITypeTableDataTable : global::System.Data.TypedTableBase<WITypeTableRow> {
            
            private global::System.Data.DataColumn columnTFSUri;
            
            private global::System.Data.DataColumn columnTFSProjectName;
            
            private global::System.Data.DataColumn columnWITypeName;
            
            internal WITypeTableDataTable() {
                this.TableName = "WITypeTable";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            internal global::System.Data.DataColumn TFSUriColumn {
                get {
                    return this.columnTFSUri;
                }
            }
            
            internal global::System.Data.DataColumn TFSProjectNameColumn {
                get {
                    return this.columnTFSProjectName;
                }
            }
            
            internal global::System.Data.DataColumn WITypeNameColumn {
                get {
                    return this.columnWITypeName;
                }
            }
            
            private void InitClass() {
                this.columnTFSUri = new global::System.Data.DataColumn("TFSUri", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTFSUri);
                this.columnTFSProjectName = new global::System.Data.DataColumn("TFSProjectName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTFSProjectName);
                this.columnWITypeName = new global::System.Data.DataColumn("WITypeName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnWITypeName);
            }
            
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new WITypeTableRow(builder);
            }
            
            protected override global::System.Type GetRowType() {
                return typeof(WITypeTableRow);
            }
        }
        
        public partial class WIModelDataTable : global::System.Data.TypedTableBase<WIModelRow> {
            
            private global::System.Data.DataColumn columnTFSUri;
            
            private global::System.Data.DataColumn columnTFSProjectName;
            
            private global::System.Data.DataColumn columnModelName;
            
            private global::System.Data.DataColumn columnWITypeName;
            
            internal WIModelDataTable() {
                this.TableName = "WIModel";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            internal global::System.Data.DataColumn TFSUriColumn {
                get {
                    return this.columnTFSUri;
                }
            }
            
            internal global::System.Data.DataColumn TFSProjectNameColumn {
                get {
                    return this.columnTFSProjectName;
                }
            }
            
            internal global::System.Data.DataColumn ModelNameColumn {
                get {
                    return this.columnModelName;
                }
            }
            
            internal global::System.Data.DataColumn WITypeNameColumn {
                get {
                    return this.columnWITypeName;
                }
            }
            
            public void AddWIModelRow(WIModelRow row) {
                this.Rows.Add(row);
            }
            
            public WIModelRow NewWIModelRow() {
                return ((WIModelRow)(this.NewRow()));
            }
            
            private void InitClass() {
                this.columnTFSUri = new global::System.Data.DataColumn("TFSUri", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTFSUri);
                this.columnTFSProjectName = new global::System.Data.DataColumn("TFSProjectName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTFSProjectName);
                this.columnModelName = new global::System.Data.DataColumn("ModelName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnModelName);
                this.columnWITypeName = new global::System.Data.DataColumn("WITypeName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnWITypeName);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("WIModelKey", new global::System.Data.DataColumn[] {
                                this.columnTFSUri,
                                this.columnTFSProjectName,
                                this.columnModelName}, true));
            }
            
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new WIModelRow(builder);
            }
            
            protected override global::System.Type GetRowType() {
                return typeof(WIModelRow);
            }
        }
        
        public partial class WIModelDataDataTable : global::System.Data.TypedTableBase<WIModelDataRow> {
            
            private global::System.Data.DataColumn columnTFSUri;
            
            private global::System.Data.DataColumn columnTFSProjectName;
            
            private global::System.Data.DataColumn columnModelName;
            
            private global::System.Data.DataColumn columnFieldName;
            
            private global::System.Data.DataColumn columnXmlData;
            
            internal WIModelDataDataTable() {
                this.TableName = "WIModelData";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            internal global::System.Data.DataColumn TFSUriColumn {
                get {
                    return this.columnTFSUri;
                }
            }
            
            internal global::System.Data.DataColumn TFSProjectNameColumn {
                get {
                    return this.columnTFSProjectName;
                }
            }
            
            internal global::System.Data.DataColumn ModelNameColumn {
                get {
                    return this.columnModelName;
                }
            }
            
            internal global::System.Data.DataColumn FieldNameColumn {
                get {
                    return this.columnFieldName;
                }
            }
            
            internal global::System.Data.DataColumn XmlDataColumn {
                get {
                    return this.columnXmlData;
                }
            }
            
            public WIModelDataRow AddWIModelDataRow(string tfsUri, string tfsProjectName, string modelName, string fieldName, string xmlData) {
                WIModelDataRow rowWIModelDataRow = ((WIModelDataRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {
                        tfsUri,
                        tfsProjectName,
                        modelName,
                        fieldName,
                        xmlData};
                rowWIModelDataRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowWIModelDataRow);
                return rowWIModelDataRow;
            }
            
            private void InitClass() {
                this.columnTFSUri = new global::System.Data.DataColumn("TFSUri", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTFSUri);
                this.columnTFSProjectName = new global::System.Data.DataColumn("TFSProjectName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTFSProjectName);
                this.columnModelName = new global::System.Data.DataColumn("ModelName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnModelName);
                this.columnFieldName = new global::System.Data.DataColumn("FieldName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnFieldName);
                this.columnXmlData = new global::System.Data.DataColumn("XmlData", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnXmlData);
            }
            
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new WIModelDataRow(builder);
            }
            
            protected override global::System.Type GetRowType() {
                return typeof(WIModelDataRow);
            }
        }
        
        public partial class TPCRow : global::System.Data.DataRow {
            
            private TPCDataTable tableTPC;
            
            internal TPCRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tableTPC = ((TPCDataTable)(this.Table));
            }
            
            public string Uri {
                get {
                    return ((string)(this[this.tableTPC.UriColumn]));
                }
            }
            
            public bool AutoConnect {
                get {
                    return ((bool)(this[this.tableTPC.AutoConnectColumn]));
                }
                set {
                    this[this.tableTPC.AutoConnectColumn] = value;
                }
            }
            
            public ProjectRow[] GetProjectRows() {
                return ((ProjectRow[])(base.GetChildRows(this.Table.ChildRelations["TPC_Project"])));
            }
        }
        
        public partial class ProjectRow : global::System.Data.DataRow {
            
            private ProjectDataTable tableProject;
            
            internal ProjectRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tableProject = ((ProjectDataTable)(this.Table));
            }
            
            public string Name {
                get {
                    return ((string)(this[this.tableProject.NameColumn]));
                }
            }
            
            public string TPCUri {
                get {
                    return ((string)(this[this.tableProject.TPCUriColumn]));
                }
            }
            
            public bool IsFavorite {
                get {
                    return ((bool)(this[this.tableProject.IsFavoriteColumn]));
                }
                set {
                    this[this.tableProject.IsFavoriteColumn] = value;
                }
            }
            
            public bool IsIgnored {
                get {
                    return ((bool)(this[this.tableProject.IsIgnoredColumn]));
                }
                set {
                    this[this.tableProject.IsIgnoredColumn] = value;
                }
            }
            
            // NullValue (Null): a missing alias reads as null, which ProjectConfiguration.Name expects.
            public string Alias {
                get {
                    if (this.IsNull(this.tableProject.AliasColumn)) {
                        return null;
                    }
                    return ((string)(this[this.tableProject.AliasColumn]));
                }
                set {
                    this[this.tableProject.AliasColumn] = value;
                }
            }
        }
        
        public partial class BoolParameterRow : global::System.Data.DataRow {
            
            internal BoolParameterRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
            }
        }
        
        public partial class IntParameterRow : global::System.Data.DataRow {
            
            internal IntParameterRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
            }
        }
        
        public partial class StringParameterRow : global::System.Data.DataRow {
            
            internal StringParameterRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
            }
        }
        
        public partial class ProjectTableRow : global::System.Data.DataRow {
            
            private ProjectTableDataTable tableProjectTable;
            
            internal ProjectTableRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tableProjectTable = ((ProjectTableDataTable)(this.Table));
            }
            
            public string TFSUri {
                get {
                    return ((string)(this[this.tableProjectTable.TFSUriColumn]));
                }
            }
            
            public string TFSProjectName {
                get {
                    return ((string)(this[this.tableProjectTable.TFSProjectNameColumn]));
                }
            }
            
            public string Name {
                get {
                    return ((string)(this[this.tableProjectTable.NameColumn]));
                }
            }
            
            public bool FilterQueries {
                get {
                    return ((bool)(this[this.tableProjectTable.FilterQueriesColumn]));
                }
            }
            
            public bool FilterWorkItems {
                get {
                    return ((bool)(this[this.tableProjectTable.FilterWorkItemsColumn]));
                }
            }
            
            public string QueryTreeSeparator {
                get {
                    try {
                        return ((string)(this[this.tableProjectTable.QueryTreeSeparatorColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'QueryTreeSeparator\' in table \'ProjectTable\' is DBNull.", e);
                    }
                }
            }
            
            public bool IsQueryTreeSeparatorNull() {
                return this.IsNull(this.tableProjectTable.QueryTreeSeparatorColumn);
            }
            
            public QueryTableRow[] GetQueryTableRows() {
                return ((QueryTableRow[])(base.GetChildRows(this.Table.ChildRelations["ProjectTable_QueryTable"])));
            }
            
            public WITypeTableRow[] GetWITypeTableRows() {
                return ((WITypeTableRow[])(base.GetChildRows(this.Table.ChildRelations["ProjectTable_WITypeTable"])));
            }
        }
        
        public partial class QueryTableRow : global::System.Data.DataRow {
            
            private QueryTableDataTable tableQueryTable;
            
            internal QueryTableRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tableQueryTable = ((QueryTableDataTable)(this.Table));
            }
            
            public string QueryName {
                get {
                    return ((string)(this[this.tableQueryTable.QueryNameColumn]));
                }
            }
            
            public bool IsTeamQuery {
                get {
                    return ((bool)(this[this.tableQueryTable.IsTeamQueryColumn]));
                }
            }
        }
        
        public partial class WITypeTableRow : global::System.Data.DataRow {
            
            private WITypeTableDataTable tableWITypeTable;
            
            internal WITypeTableRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tableWITypeTable = ((WITypeTableDataTable)(this.Table));
            }
            
            public string WITypeName {
                get {
                    return ((string)(this[this.tableWITypeTable.WITypeNameColumn]));
                }
            }
        }
        
        public partial class WIModelRow : global::System.Data.DataRow {
            
            private WIModelDataTable tableWIModel;
            
            internal WIModelRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tableWIModel = ((WIModelDataTable)(this.Table));
            }
            
            public string TFSUri {
                get {
                    return ((string)(this[this.tableWIModel.TFSUriColumn]));
                }
                set {
                    this[this.tableWIModel.TFSUriColumn] = value;
                }
            }
            
            public string TFSProjectName {
                get {
                    return ((string)(this[this.tableWIModel.TFSProjectNameColumn]));
                }
                set {
                    this[this.tableWIModel.TFSProjectNameColumn] = value;
                }
            }
            
            public string ModelName {
                get {
                    return ((string)(this[this.tableWIModel.ModelNameColumn]));
                }
                set {
                    this[this.tableWIModel.ModelNameColumn] = value;
                }
            }
            
            public string WITypeName {
                get {
                    return ((string)(this[this.tableWIModel.WITypeNameColumn]));
                }
                set {
                    this[this.tableWIModel.WITypeNameColumn] = value;
                }
            }
            
            public WIModelDataRow[] GetWIModelDataRows() {
                return ((WIModelDataRow[])(base.GetChildRows(this.Table.ChildRelations["WIModel_WIModelData"])));
            }
        }
        
        public partial class WIModelDataRow : global::System.Data.DataRow {
            
            private WIModelDataDataTable tableWIModelData;
            
            internal WIModelDataRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tableWIModelData = ((WIModelDataDataTable)(this.Table));
            }
            
            // NullValue (Null) on both: WorkItemModel tests them against null.
            public string FieldName {
                get {
                    if (this.IsNull(this.tableWIModelData.FieldNameColumn)) {
                        return null;
                    }
                    return ((string)(this[this.tableWIModelData.FieldNameColumn]));
                }
            }
            
            public string XmlData {
                get {
                    if (this.IsNull(this.tableWIModelData.XmlDataColumn)) {
                        return null;
                    }
                    return ((string)(this[this.tableWIModelData.XmlDataColumn]));
                }
            }
        }
    }
}

#pragma warning restore 1591
