// Typed DataSet of the user's window placements, written by hand in the generated style with the members its callers use.
//------------------------------------------------------------------------------
// Table: WindowProperty, one row per window caption (UserPreferences).
//------------------------------------------------------------------------------

#pragma warning disable 1591

namespace Valsato.Lib {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.ComponentModel.ToolboxItem(true)]
    public partial class UserEnvironmentData : global::System.Data.DataSet {
        
        private WindowPropertyDataTable tableWindowProperty;
        
        public UserEnvironmentData() {
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }
        
        public WindowPropertyDataTable WindowProperty {
            get {
                return this.tableWindowProperty;
            }
        }
        
        private void InitClass() {
            this.DataSetName = "UserEnvironmentData";
            this.Prefix = "";
            this.Namespace = "http://tempuri.org/UserEnvironmentData.xsd";
            this.EnforceConstraints = true;
            this.tableWindowProperty = new WindowPropertyDataTable();
            base.Tables.Add(this.tableWindowProperty);
        }
        
        public partial class WindowPropertyDataTable : global::System.Data.TypedTableBase<WindowPropertyRow> {
            
            private global::System.Data.DataColumn columnWindowName;
            
            private global::System.Data.DataColumn columnLeft;
            
            private global::System.Data.DataColumn columnTop;
            
            private global::System.Data.DataColumn columnUpdateDate;
            
            private global::System.Data.DataColumn columnWidth;
            
            private global::System.Data.DataColumn columnHeight;
            
            internal WindowPropertyDataTable() {
                this.TableName = "WindowProperty";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            internal global::System.Data.DataColumn WindowNameColumn {
                get {
                    return this.columnWindowName;
                }
            }
            
            internal global::System.Data.DataColumn LeftColumn {
                get {
                    return this.columnLeft;
                }
            }
            
            internal global::System.Data.DataColumn TopColumn {
                get {
                    return this.columnTop;
                }
            }
            
            internal global::System.Data.DataColumn UpdateDateColumn {
                get {
                    return this.columnUpdateDate;
                }
            }
            
            internal global::System.Data.DataColumn WidthColumn {
                get {
                    return this.columnWidth;
                }
            }
            
            internal global::System.Data.DataColumn HeightColumn {
                get {
                    return this.columnHeight;
                }
            }
            
            public WindowPropertyRow AddWindowPropertyRow(string WindowName, int Left, int Top, System.DateTime UpdateDate, int Width, int Height) {
                WindowPropertyRow rowWindowPropertyRow = ((WindowPropertyRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {
                        WindowName,
                        Left,
                        Top,
                        UpdateDate,
                        Width,
                        Height};
                rowWindowPropertyRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowWindowPropertyRow);
                return rowWindowPropertyRow;
            }
            
            private void InitClass() {
                this.columnWindowName = new global::System.Data.DataColumn("WindowName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnWindowName);
                this.columnLeft = new global::System.Data.DataColumn("Left", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLeft);
                this.columnTop = new global::System.Data.DataColumn("Top", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTop);
                this.columnUpdateDate = new global::System.Data.DataColumn("UpdateDate", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUpdateDate);
                this.columnWidth = new global::System.Data.DataColumn("Width", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnWidth);
                this.columnHeight = new global::System.Data.DataColumn("Height", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnHeight);
            }
            
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new WindowPropertyRow(builder);
            }
            
            protected override global::System.Type GetRowType() {
                return typeof(WindowPropertyRow);
            }
        }
        
        public partial class WindowPropertyRow : global::System.Data.DataRow {
            
            private WindowPropertyDataTable tableWindowProperty;
            
            internal WindowPropertyRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tableWindowProperty = ((WindowPropertyDataTable)(this.Table));
            }
            
            public string WindowName {
                get {
                    return ((string)(this[this.tableWindowProperty.WindowNameColumn]));
                }
                set {
                    this[this.tableWindowProperty.WindowNameColumn] = value;
                }
            }
            
            public int Left {
                get {
                    return ((int)(this[this.tableWindowProperty.LeftColumn]));
                }
                set {
                    this[this.tableWindowProperty.LeftColumn] = value;
                }
            }
            
            public int Top {
                get {
                    return ((int)(this[this.tableWindowProperty.TopColumn]));
                }
                set {
                    this[this.tableWindowProperty.TopColumn] = value;
                }
            }
            
            public System.DateTime UpdateDate {
                get {
                    return ((global::System.DateTime)(this[this.tableWindowProperty.UpdateDateColumn]));
                }
                set {
                    this[this.tableWindowProperty.UpdateDateColumn] = value;
                }
            }
            
            public int Width {
                get {
                    return ((int)(this[this.tableWindowProperty.WidthColumn]));
                }
                set {
                    this[this.tableWindowProperty.WidthColumn] = value;
                }
            }
            
            public int Height {
                get {
                    return ((int)(this[this.tableWindowProperty.HeightColumn]));
                }
                set {
                    this[this.tableWindowProperty.HeightColumn] = value;
                }
            }
        }
    }
}
