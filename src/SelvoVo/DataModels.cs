/*
 * Data shapes for JSON exchanged with machine translation services and a licensing check, plus a
 * single shared helper that looks up interface text. The classes hold properties only;
 * serialization happens wherever they are used. Property names such as trans_result,
 * SourceTextList and Response follow the JSON field names, so renaming one breaks the match. The
 * helper asks the memoQ environment for a localized string first and falls back to an English
 * table; SetEnvironment must run before any lookup.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using Microsoft.Win32;
using MemoQ.MTInterfaces;
using MemoQ.MTInterfaces.AddinRegistration;
using MemoQ.Addins.Common.ControlFramework;
using System.Web.Script.Serialization;

namespace SelvoVo
{
    /// <summary>
    /// Carries an activation value together with Baidu and Tencent credential strings, all as plain
    /// strings.
    /// </summary>
    public class Auth_Return
    {
        public string Activation { get; set; }
        public string Baidu_APP_ID { get; set; }
        public string Baidu_SECRET_KEY { get; set; }
        public string TENCENT_APP_ID { get; set; }
        public string TENCENT_SECRET_ID { get; set; }
        public string TENCENT_SECRET_KEY { get; set; }
    }
    /// <summary>
    /// Root of the language configuration: each Json_Data entry pairs an engine name with its list
    /// of language settings.
    /// </summary>
    public class Parse_Json
    {
        public Json_Data[] Data { get; set; }
    }

    public class Json_Data
    {
        public string Engine { get; set; }
        public Json_Setting[] Setting { get; set; }
    }

    // JsonSetting 类用于表示设置中的语言信息
    public class Json_Setting
    {
        public string Language { get; set; }
        /// <summary>
        /// Links memoQ's own code for a language to the code the engine expects, so one language
        /// can map differently per engine.
        /// </summary>
        public string MemoQ_Language_Code { get; set; }
        public string Language_Code { get; set; }
    }

    /// <summary>
    /// Outgoing request body: a batch of texts, the source and target languages, and organization
    /// and engine strings.
    /// </summary>
    public class Google_MT_Data
    {
        public string[] QueryTexts { get; set; }
        public string source { get; set; }
        public string target { get; set; }
        public string organization { get; set; }
        public string engine { get; set; }
    }

    public class MT_Return
    {
        public string[] data { get; set; }
    }

    public class Baidu_Response
    {
        public string src { get; set; }
        public string dst { get; set; }
    }

    /// <summary>
    /// Matches Baidu's translate response, where each trans_result element pairs a source segment
    /// (src) with its translation (dst).
    /// </summary>
    public class Baidu_MT_Return
    {
        public string from { get; set; }
        public string to { get; set; }
        public Baidu_Response[] trans_result { get; set; }
    }

    /// <summary>
    /// Matches a Tencent batch translation request; ProjectId is an int, so it is sent as 0 unless
    /// set.
    /// </summary>
    public class Tencent_MT_Multiple
    {
        public string[] SourceTextList { get; set; }
        public string Source { get; set; }
        public string Target { get; set; }
        public int ProjectId { get; set; }
    }

    public class Tencent_Response_Multiple
    {
        public string RequestId { get; set; }
        public string Source { get; set; }
        public string Target { get; set; }
        public string[] TargetTextList { get; set; }
    }

    /// <summary>
    /// Tencent nests its payload under a "Response" object, so this wrapper is the top-level type
    /// to deserialize into.
    /// </summary>
    public class MT_Return_Multiple
    {
        public Tencent_Response_Multiple Response { get; set; }
    }

    class LocalizationHelper
    {
        /// <summary>
        /// These English texts are used only when memoQ returns nothing for a key. A key missing
        /// here as well makes the lookup throw KeyNotFoundException.
        /// </summary>
        private Dictionary<string, string> defaultTexts = new Dictionary<string, string>
        {
            { "msgActivationExpired", "Your Aloe license has expired. Please renew the license and then restart memoQ." },
            { "msgInvalidPlugin" , "No valid Aloe usage authorization found. Please obtain authorization." },
            { "msgGiveActivationDuringTrial" , "Aloe plugin in trial, more usage authorization has been received. Thanks!" },
            { "msgActivateCodeInput"  , "PLEASE ENTER A VALID AUTHORIZATION CODE." },
            { "msgActivationSucceed" , "Ok. Your plugin is now activated." },
            { "msgActivationNotMatch" , "Your License is not for this plugin." },
            { "msgActivationDateNotMatch" , "Your License has been expired." },
            { "msgDayRemaining" , "Your Aloe plugin has " },
            { "msgDayRemaining2" , " days remaining in trial period." },
            { "lblActivationCode", "Activation Code:" },
            { "lblVerification", "Verification:" },
            { "btnOK", "OK" },
            { "btnCancel", "Cancel" },
            { "msgIDNull", "Please configure the Baidu APP ID " },
            { "msgKeyNull", "Please configure the Baidu key code " },

            { "msgMetaDataRequirement", "Your memoQ server doesn't have the meta data requirement." },
            { "msgMetaDataRequirement2", "Please config your memoQ server first." },
            { "Formatting_Tags_Delivered_with_Source", "Formatting and tags delivered with the source" },
            { "Formatting_Tags_Delivered_Untagged", "Formatting and tags not delivered (untagged)" },
        };


        private static LocalizationHelper instance;

        public static LocalizationHelper Instance
        {
            get
            {
                return instance;
            }
        }
        private MemoQ.MTInterfaces.IEnvironment environment;

        /// <summary>
        /// Must be called before GetResourceString; otherwise environment is still null and the
        /// lookup throws.
        /// </summary>
        public void SetEnvironment(MemoQ.MTInterfaces.IEnvironment environment)
        {
            this.environment = environment;
        }

        public string GetResourceString(string key)
        {
            // All keys are read from the one resource group named "TranslathorPlugin2d".
            string localeText = environment.GetResourceString("TranslathorPlugin2d", key);

            // Both a null and an empty result count as missing and trigger the fallback.
            if (string.IsNullOrEmpty(localeText))
            {
                // 回退机制:如果没有找到本地化文本,使用默认文本
                localeText = defaultTexts[key];
            }

            return localeText;
        }

       // Static constructor for one-time initialization
    static LocalizationHelper()
    {
        // The CLR runs this once before first use, and the private constructor below blocks any
        // other instance, so every caller shares one environment setting.
        instance = new LocalizationHelper();
    }
    private LocalizationHelper()
    {
    }
    }
}
