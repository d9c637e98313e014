using System;
using System.Reflection;
using MemoQ.Addins.Common.Framework;
using MemoQ.MTInterfaces;
using System.Drawing;
using System.Windows.Forms;

namespace SelvoVo
{
    /// <summary>
    /// Implementation of MemoQ.MTInterfaces.PluginDirectorBase
    /// </summary>
    public class SelvoVoDirector : PluginDirectorBase, IModule
    {
        /// <summary>
        /// The same identifier serves as both PluginID and FriendlyName, so the name shown to users
        /// changes whenever the ID does.
        /// </summary>
        public const string PluginId = "SelvoVo";

        private IEnvironment environment;

        #region Module registration and initialization
        /// <summary>
        /// Required by MemoQ.Addins.Common.Framework.IModule
        /// </summary>
        public bool IsActivated
        {
            get { return true; }
        }

        /// <summary>
        /// Required by MemoQ.Addins.Common.Framework.IModule
        /// </summary>
        public void Cleanup() { }

        /// <summary>
        /// Required by MemoQ.Addins.Common.Framework.IModule
        /// </summary>
        /// <param name="env"></param>
        public void Initialize(IModuleEnvironment env) { }
        #endregion
        #region Mandatory propeties
        /// <summary>
        /// Required by MemoQ.MTInterfaces.PluginDirectorBase
        /// </summary>
        public override bool InteractiveSupported
        {
            get { return true; }
        }
        /// <summary>
        /// Required by MemoQ.MTInterfaces.PluginDirectorBase
        /// </summary>
        public override bool BatchSupported
        {
            get { return true; }
        }

        /// <summary>
        /// Required by MemoQ.MTInterfaces.PluginDirectorBase
        /// </summary>
        public override bool StoringTranslationSupported
        {
            get { return true; }
        }

        /// <summary>
        /// Required by MemoQ.MTInterfaces.PluginDirectorBase
        /// </summary>
        public override string PluginID
        {
            get { return PluginId; }
        }

        /// <summary>
        /// Required by MemoQ.MTInterfaces.PluginDirectorBase
        /// </summary>
        public override string FriendlyName
        {
            get { return PluginId; }
        }

        /// <summary>
        /// Required by MemoQ.MTInterfaces.PluginDirectorBase
        /// </summary>
        public override string CopyrightText
        {
            get { return "Copyright (C) ALOE Translation Technology"; }
        }

        /// <summary>
        /// Required by MemoQ.MTInterfaces.PluginDirectorBase 
        /// </summary>
        /// <remarks>
        /// Optional above 2.0
        /// </remarks>
        override public Image DisplayIcon
        {
            get
            {
                // Each call reads the embedded resource and builds a new Image. The resource name
                // must match the manifest name exactly, including the "SelvoVo." prefix. If it
                // does not match, the stream is null and Image.FromStream throws.
                return Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("SelvoVo.ALOE_ICON_16X16.png"));
            }
        }
        /// <summary>
        /// Mandatory. Defines the environment for this machine translation plugin
        /// </summary>
        /// <remarks>
        /// Required by 2.0 framework - may be ignored by older versions
        /// </remarks>
        public override IEnvironment Environment
        {
            set
            {
                this.environment = value;
                // EditOptions reads the stored environment, so this setter has to run before the
                // options dialog opens. The localization helper gets the same instance.
                LocalizationHelper.Instance.SetEnvironment(value);
            }
        }
        #endregion

        /// <summary>
        /// Required by MemoQ.MTInterfaces.PluginDirectorBase
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public override bool IsLanguagePairSupported(LanguagePairSupportedParams args)
        {
            // Every language pair is accepted here. Codes the chosen service does not know are
            // only rejected when translation is requested.
            return true;
        }

        /// <summary>
        /// Required by MemoQ.MTInterfaces.PluginDirectorBase
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public override IEngine2 CreateEngine(CreateEngineParams args)
        {
            // Each engine parses its own options object from the stored plug-in settings, so a
            // later edit does not change engines that already exist.
            return new WeldaToEngine(args.SourceLangCode, args.TargetLangCode, new WeldaToOptions(args.PluginSettings));
        }

        /// <summary>
        /// Required by MemoQ.MTInterfaces.PluginDirectorBase
        /// </summary>
        /// <param name="parentForm"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        public override PluginSettings EditOptions(IWin32Window parentForm, PluginSettings settings)
        {
            // The using block disposes the form on every path, whether the dialog is confirmed or
            // cancelled.
            using (WeldaToOptionsForm optionsForm = new WeldaToOptionsForm(new WeldaToOptions(settings), environment))
            {
                if (optionsForm.ShowDialog(parentForm) == DialogResult.OK)
                {
                    // Availability is re-announced only after OK, because changed credentials or
                    // engine choice can change whether the plug-in is usable. On cancel, the
                    // incoming settings are returned untouched.
                    environment.PluginAvailabilityChanged();
                    return optionsForm.Options.GetSerializedSettings();
                }
                return settings;
            }
        }
    }
}
