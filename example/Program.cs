// Stand-in for the host program, which is not available here: it does the host's part and no
// more. It keeps the plug-in's settings in settings.json beside it.
using System;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using MemoQ.Addins.Common.DataStructures;
using MemoQ.MTInterfaces;
using SelvoVo;

class Program
{
    class ConsoleEnvironment : IEnvironment
    {
        public string GetResourceString(string resourceNamespace, string key)
        {
            // Every key gives null, so the plug-in never gets a localized text from this host.
            return null;
        }

        public void PluginAvailabilityChanged()
        {
            Console.WriteLine("Plug-in availability changed.");
        }
    }

    /// <summary>
    /// EditOptions opens a Windows Forms dialog, and such dialogs need a single-threaded apartment.
    /// </summary>
    [STAThread]
    static int Main(string[] args)
    {
        var director = new SelvoVoDirector();
        // The plug-in gets no module environment, and its Environment is set after Initialize, in
        // the same order as Host.Director in the tests.
        director.Initialize(null);
        director.Environment = new ConsoleEnvironment();
        var serializer = new JavaScriptSerializer();
        string settingsPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.json");
        // With no settings file, both serialized strings of the new PluginSettings are null.
        PluginSettings settings = File.Exists(settingsPath) ? serializer.Deserialize<PluginSettings>(File.ReadAllText(settingsPath)) : new PluginSettings();
        // No arguments give an empty command, which ends at the usage line with exit code 2.
        string command = args.Length > 0 ? args[0] : "";
        if (command == "info")
        {
            Console.WriteLine("PluginID: " + director.PluginID);
            Console.WriteLine("FriendlyName: " + director.FriendlyName);
            Console.WriteLine("CopyrightText: " + director.CopyrightText);
            Console.WriteLine("Interactive/Batch/StoringTranslation supported: " + director.InteractiveSupported + "/" + director.BatchSupported + "/" + director.StoringTranslationSupported);
            Console.WriteLine("Language pair supported: " + director.IsLanguagePairSupported(new LanguagePairSupportedParams()));
            Console.WriteLine("DisplayIcon: " + director.DisplayIcon.Size);
            return 0;
        }
        if (command == "options")
        {
            File.WriteAllText(settingsPath, serializer.Serialize(director.EditOptions(null, settings)));
            Console.WriteLine("Settings saved to " + settingsPath);
            return 0;
        }
        // The text needs at least one argument after SRC and TRG.
        if ((command == "translate" || command == "lookup") && args.Length > 3)
        {
            using (IEngine2 engine = director.CreateEngine(new CreateEngineParams { SourceLangCode = args[1], TargetLangCode = args[2], PluginSettings = settings }))
            using (ISession session = engine.CreateLookupSession())
            {
                // Lookup joins every word into one segment. Translate makes one segment per
                // argument and sends them as one batch, so "translate en de a b" prints two lines.
                TranslationResult[] results = command == "lookup"
                    ? new[] { session.TranslateCorrectSegment(segment(string.Join(" ", args.Skip(3))), null, null) }
                    : session.TranslateCorrectSegment(args.Skip(3).Select(segment).ToArray(), null, null);
                foreach (TranslationResult result in results)
                {
                    // A result may be null. An exception is printed in place of any translation.
                    if (result != null && result.Exception != null)
                        Console.WriteLine("Error: " + result.Exception.GetBaseException().Message);
                    else
                        Console.WriteLine(result != null && result.Translation != null ? result.Translation.PlainText : "(no translation)");
                }
                // The icon is read inside the using block, before the engine is disposed.
                Console.WriteLine("SmallIcon: " + engine.SmallIcon.Size);
            }
            return 0;
        }
        Console.WriteLine("Usage: Example.exe info | options | translate SRC TRG TEXT... | lookup SRC TRG TEXT");
        return 2;
    }

    static Segment segment(string text)
    {
        return SegmentBuilder.CreateFromTrimmedStringAndITags(text, null);
    }
}
