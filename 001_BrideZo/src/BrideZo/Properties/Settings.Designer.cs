namespace BrideZo.Properties
{
    /// <summary>
    /// BrideZo's settings (Settings.settings). ID holds the trial sentinel date (27 Feb 1977,
    /// in epoch seconds) encrypted with Aap.Security.encryption: the first run replaces it with
    /// the install date.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsDarkMode
        {
            get
            {
                return ((bool)(this["IsDarkMode"]));
            }
            set
            {
                this["IsDarkMode"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AutoUpdateCheck
        {
            get
            {
                return ((bool)(this["AutoUpdateCheck"]));
            }
            set
            {
                this["AutoUpdateCheck"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool OpenAfterProcessing
        {
            get
            {
                return ((bool)(this["OpenAfterProcessing"]));
            }
            set
            {
                this["OpenAfterProcessing"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("XQOig2fpND/9XcXVbB5exQ==")]
        public string ID
        {
            get
            {
                return ((string)(this["ID"]));
            }
            set
            {
                this["ID"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string license
        {
            get
            {
                return ((string)(this["license"]));
            }
            set
            {
                this["license"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("indigo")]
        public string Palette
        {
            get
            {
                return ((string)(this["Palette"]));
            }
            set
            {
                this["Palette"] = value;
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://updates.example/download")]
        public string UpdateLink
        {
            get
            {
                return ((string)(this["UpdateLink"]));
            }
        }
    }
}
