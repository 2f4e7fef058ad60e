using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace WebRecorderStandaloneUI.Properties
{
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.5.0.0")]
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default => defaultInstance;

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("0, 0")]
        public Point WindowLocation
        {
            get
            {
                return (Point)this["WindowLocation"];
            }
            set
            {
                this["WindowLocation"] = (object)value;
            }
        }

        [DefaultSettingValue("0, 0")]
        [UserScopedSetting]
        [DebuggerNonUserCode]
        public Size WindowSize
        {
            get
            {
                return (Size)this["WindowSize"];
            }
            set
            {
                this["WindowSize"] = (object)value;
            }
        }
    }
}
