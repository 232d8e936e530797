//------------------------------------------------------------------------------
// Settings of the Valsato program, written by hand in the generated style with the settings its
// code reads. User-scoped values are saved in the user's user.config.
//------------------------------------------------------------------------------

namespace Valsato.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("20")]
        public int Query_MaxWIOnMenu {
            get {
                return ((int)(this["Query_MaxWIOnMenu"]));
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100, 100")]
        public global::System.Drawing.Point QuickGotoPosition {
            get {
                return ((global::System.Drawing.Point)(this["QuickGotoPosition"]));
            }
            set {
                this["QuickGotoPosition"] = value;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("217, 255, 232")]
        public global::System.Drawing.Color Query_WIAdded {
            get {
                return ((global::System.Drawing.Color)(this["Query_WIAdded"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("253, 243, 191")]
        public global::System.Drawing.Color Query_WIRemoved {
            get {
                return ((global::System.Drawing.Color)(this["Query_WIRemoved"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("252, 207, 207")]
        public global::System.Drawing.Color Query_WIModified {
            get {
                return ((global::System.Drawing.Color)(this["Query_WIModified"]));
            }
        }
    }
}
