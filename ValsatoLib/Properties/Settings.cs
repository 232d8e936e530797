/*
 * Generated application settings with one shared instance, reached through Default. It has one
 * application-scoped setting for the lists web service URL, and the attribute below supplies the
 * default when configuration gives no value.
 */
namespace ValsatoLib.Properties
{
    using System.Configuration;
    using System.Diagnostics;
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed class Settings : ApplicationSettingsBase
    {
        
        /// <summary>
        /// ApplicationSettingsBase.Synchronized returns a wrapper whose property access is
        /// synchronized across threads.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://tfs-server.example/_vti_bin/lists.asmx")]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        public string ValsatoLib_WSList_Lists
        {
            get
            {
                // The indexer returns object, so the cast expects the setting to hold a string.
                return ((string)(this["ValsatoLib_WSList_Lists"]));
            }
        }
    }
}
