// Stand-in for the host's SDK (MemoQ.MTInterfaces), written from the plug-in's calls only: the host
// program is not available here. Not the vendor's code.
using System;
using System.Drawing;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using MemoQ.Addins.Common.DataStructures;

namespace MemoQ.MTInterfaces
{
    public interface IEnvironment
    {
        string GetResourceString(string resourceNamespace, string key);
        void PluginAvailabilityChanged();
    }

    public class LanguagePairSupportedParams
    {
    }

    public class CreateEngineParams
    {
        public string SourceLangCode { get; set; }
        public string TargetLangCode { get; set; }
        public PluginSettings PluginSettings { get; set; }
    }

    public abstract class PluginDirectorBase
    {
        public abstract bool InteractiveSupported { get; }
        public abstract bool BatchSupported { get; }
        public abstract bool StoringTranslationSupported { get; }
        public abstract string PluginID { get; }
        public abstract string FriendlyName { get; }
        public abstract string CopyrightText { get; }
        public abstract Image DisplayIcon { get; }
        public abstract IEnvironment Environment { set; }
        public abstract bool IsLanguagePairSupported(LanguagePairSupportedParams args);
        public abstract IEngine2 CreateEngine(CreateEngineParams args);
        public abstract PluginSettings EditOptions(IWin32Window parentForm, PluginSettings settings);
    }

    public interface IEngine2 : IDisposable
    {
        ISession CreateLookupSession();
        ISessionForStoringTranslations CreateStoreTranslationSession();
        void SetProperty(string name, string value);
        Image SmallIcon { get; }
        bool SupportsFuzzyCorrection { get; }
    }

    public abstract class EngineBase : IEngine2
    {
        public abstract ISession CreateLookupSession();
        public abstract ISessionForStoringTranslations CreateStoreTranslationSession();
        public abstract void SetProperty(string name, string value);
        public abstract Image SmallIcon { get; }
        public abstract bool SupportsFuzzyCorrection { get; }
        public abstract void Dispose();
    }

    public interface ISession : IDisposable
    {
        TranslationResult TranslateCorrectSegment(Segment segm, Segment tmSource, Segment tmTarget);
        TranslationResult[] TranslateCorrectSegment(Segment[] segs, Segment[] tmSources, Segment[] tmTargets);
    }

    public interface ISessionForStoringTranslations : IDisposable
    {
    }

    public class TranslationResult
    {
        public Segment Translation;
        public MTException Exception;
    }

    public class MTException : Exception
    {
        public MTException(string message, string englishMessage, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>The plug-in's settings as the host stores them: two serialized strings.</summary>
    public class PluginSettings
    {
        public string GeneralSettings { get; set; }
        public string SecureSettings { get; set; }
    }

    public abstract class PluginSettingsObject<TGeneral, TSecure>
        where TGeneral : class, new()
        where TSecure : class, new()
    {
        private static readonly JavaScriptSerializer serializer = new JavaScriptSerializer();

        public TGeneral GeneralSettings { get; private set; }
        public TSecure SecureSettings { get; private set; }

        protected PluginSettingsObject(PluginSettings serializedSettings)
            : this(read<TGeneral>(serializedSettings == null ? null : serializedSettings.GeneralSettings),
                   read<TSecure>(serializedSettings == null ? null : serializedSettings.SecureSettings))
        {
        }

        protected PluginSettingsObject(TGeneral generalSettings, TSecure secureSettings)
        {
            GeneralSettings = generalSettings;
            SecureSettings = secureSettings;
        }

        public PluginSettings GetSerializedSettings()
        {
            return new PluginSettings
            {
                GeneralSettings = serializer.Serialize(GeneralSettings),
                SecureSettings = serializer.Serialize(SecureSettings)
            };
        }

        private static T read<T>(string text) where T : class, new()
        {
            return string.IsNullOrEmpty(text) ? new T() : serializer.Deserialize<T>(text);
        }
    }
}

namespace MemoQ.MTInterfaces.AddinRegistration
{
    // Only named in a using of the plug-in.
    internal class Placeholder { }
}
