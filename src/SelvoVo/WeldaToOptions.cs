/*
 * Holds the plugin's saved settings, split into a general part and a secure part through the
 * generic settings base. It can be rebuilt from serialized settings or assembled from two new
 * objects.
 */
using MemoQ.MTInterfaces;

namespace SelvoVo
{
    public class WeldaToOptions : PluginSettingsObject<WeldaToGeneralSettings, WeldaToSecureSetting>
    {
        public WeldaToOptions(PluginSettings serializedSettings)
            : base(serializedSettings)
        {
        }

        public WeldaToOptions(WeldaToGeneralSettings generalSettings, WeldaToSecureSetting secureSettings)
            : base(generalSettings, secureSettings)
        {
        }
    }

    public class WeldaToGeneralSettings
    {
        public string[] SupportedLanguages;
        public FormattingAndTagsUsageOption FormattingAndTagUsage;
        public string UserName;
        public string Organization;
        public string Engine;
        /// <summary>
        /// Strings start empty rather than null, so checks such as Engine != "" in the options form
        /// work on fresh settings; FormattingAndTagUsage is left at its enum default, value 0.
        /// </summary>
        public WeldaToGeneralSettings()
        {
            SupportedLanguages = new string[0];
            UserName = string.Empty;
            Organization = string.Empty;
            Engine = string.Empty;
        }
    }

    public class WeldaToSecureSetting {
        public string Password;
        public string Activation;
        public string Baidu_APP_ID;
        public string Baidu_SECRET_KEY;
        public string TENCENT_APP_ID;
        public string TENCENT_SECRET_ID;
        public string TENCENT_SECRET_KEY;
        /// <summary>
        /// Every field starts empty, so settings that were never saved read as not activated
        /// (Activation is not "Y") and carry blank credentials.
        /// </summary>
        public  WeldaToSecureSetting() {
            Password = string.Empty;
            Activation = string.Empty;
            Baidu_APP_ID = string.Empty;
            Baidu_SECRET_KEY = string.Empty;
            TENCENT_APP_ID = string.Empty;
            TENCENT_SECRET_ID = string.Empty;
            TENCENT_SECRET_KEY = string.Empty;
        }
    }
}
