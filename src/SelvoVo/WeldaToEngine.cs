/*
 * Builds the engine the host uses for one language pair. The constructor maps the host's language
 * codes to engine language IDs through a JSON file beside the plugin assembly, warns the user when
 * the plugin is not activated or the pair has no mapping, and keeps the IDs together with the
 * options. Each lookup session it creates receives those IDs and options. Storing translations and
 * setting properties are not supported.
 */
using MemoQ.MTInterfaces;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using DemoMTPlugin;

namespace SelvoVo
{
    public class WeldaToEngine : EngineBase
    {
        private readonly string srcLangCode;
        private readonly string trgLangCode;
        private readonly WeldaToOptions options;
        public WeldaToEngine(string srcLangCode, string trgLangCode, WeldaToOptions options)
        {
            string src_LangID = "";
            string trg_LangID = "";
            // The mapping file is looked up in the directory of this assembly; if the file is
            // missing, both IDs stay empty.
            string executingDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string lan_path = executingDir + "\\supportedlanguages.json";
            if (File.Exists(lan_path))
            {
                List<string> LanIDList = Common.getMTLanguageCode(lan_path, options.GeneralSettings.Engine, srcLangCode, trgLangCode);
                // Element 0 is taken as the source ID and element 1 as the target ID.
                if (LanIDList.Count > 0)
                {
                    src_LangID = LanIDList[0];
                    trg_LangID = LanIDList[1];
                }
            }

            // Activation is checked first, so an inactive plugin shows only that warning even when
            // the pair is also unmapped. Neither warning stops construction: the engine is still
            // built, with empty IDs when no mapping was found.
            if (options.SecureSettings.Activation != "Y")
            {
                MessageBox.Show("Sorry, GaltaLin MT is not activated. Please contact the GaltaLin MT administrator to activate the plugin", "Note", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else if (src_LangID == "" || trg_LangID == "")
                MessageBox.Show("This language combination is not supported by organization configured. Please check your Aloe Organization or contact the Administrator", "Note", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            this.srcLangCode = src_LangID;
            this.trgLangCode = trg_LangID;
            this.options = options;
        }
        public override ISession CreateLookupSession()
        {
            return new WeldaToSession(srcLangCode, trgLangCode, options);
        }

        public override void SetProperty(string name, string value)
        {
            throw new NotSupportedException();
        }

        public override Image SmallIcon
        {
            get
            {
                // Each read of this property loads a new Image from the embedded resource stream.
                return Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("SelvoVo.images.GaltaLinMT_Small.png"));
            }
        }

        public override bool SupportsFuzzyCorrection
        {
            get
            {
                return false;
            }
        }

        public override ISessionForStoringTranslations CreateStoreTranslationSession()
        {
            throw new NotSupportedException();
        }

  
        /// <summary>
        /// The engine holds only strings and the options object, so there is nothing to release
        /// here.
        /// </summary>
        public override void Dispose()
        {
        }
    }
}
