namespace Calnonor.Update.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.10.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool TargetHiddenFolders {
            get {
                return ((bool)(this["TargetHiddenFolders"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("calnonor.exe")]
        public string CalnonorExeName {
            get {
                return ((string)(this["CalnonorExeName"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Config.xml")]
        public string ConfigFileName {
            get {
                return ((string)(this["ConfigFileName"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("x64.zip")]
        public string ZipFileNameX64 {
            get {
                return ((string)(this["ZipFileNameX64"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("x86.zip")]
        public string ZipFileNameX86 {
            get {
                return ((string)(this["ZipFileNameX86"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"<?xml version=""1.0"" encoding=""utf-16""?>
<ArrayOfString xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">
  <string>ConfigSettingFileName</string>
  <string>RestAPI</string>
  <string>RetryCount</string>
  <string>RetryInterval</string>
  <string>ServerRequestInterval</string>
  <string>CalnonorExeName</string>
  <string>CalnonorSettingSystemName</string>
  <string>CalnonorSettingSystemVersion</string>
  <string>DbAllDataLimit</string>
  <string>DbLimitDay</string>
  <string>DBTargetTopCount</string>
  <string>UploadLimit</string>
  <string>WaitLimit</string>
  <string>WaitForInterval</string>
  <string>LocalFileDeleteInterval</string>
</ArrayOfString>")]
        public global::System.Collections.Specialized.StringCollection ConfigItems {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["ConfigItems"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=" +
            "\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/X" +
            "MLSchema\">\r\n  <string>C:\\Windows</string>\r\n</ArrayOfString>")]
        public global::System.Collections.Specialized.StringCollection PathsToIgnore {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["PathsToIgnore"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1.2.0.0")]
        public string CurrentVersion {
            get {
                return ((string)(this["CurrentVersion"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=" +
            "\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/X" +
            "MLSchema\">\r\n  <string>C</string>\r\n  <string>D</string>\r\n</ArrayOfString>")]
        public global::System.Collections.Specialized.StringCollection TargetsDrive {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["TargetsDrive"]));
            }
        }
    }
}
