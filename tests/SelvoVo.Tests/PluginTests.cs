/*
 * Drives the SelvoVo memoQ MT plugin through a test Host. It checks the director's registration
 * data, engines built from stored settings and three-letter language codes, lookup sessions that
 * translate single segments and batches, and the options dialog, which the tests fill in by
 * setting its controls and clicking its buttons. Messages shown to the user go into a notes list
 * that each test inspects, together with the returned settings and the environment's count of
 * availability changes. Translations are expected to come back as the mapped target code in
 * brackets followed by the source text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using DemoMTPlugin;
using MemoQ.Addins.Common.DataStructures;
using MemoQ.MTInterfaces;
using Xunit;

namespace SelvoVo.Tests
{
    public class PluginTests
    {
        /// <summary>
        /// Both texts are matched with Contains, so they only need to be part of the full message
        /// shown.
        /// </summary>
        const string NotActivated = "GaltaLin MT is not activated";
        const string NotSupported = "language combination is not supported";

        /// <summary>
        /// Builds plain segments with no inline tags, numbered from zero; for example, Segments(3)
        /// gives "Text 0", "Text 1" and "Text 2".
        /// </summary>
        static Segment[] Segments(int count)
        {
            return Enumerable.Range(0, count).Select(i => SegmentBuilder.CreateFromTrimmedStringAndITags("Text " + i, null)).ToArray();
        }

        [Fact]
        public void Registration_DescribesThePlugin()
        {
            SelvoVoDirector director = Host.Director();
            Assert.Equal("SelvoVo", director.PluginID);
            Assert.Equal("SelvoVo", director.FriendlyName);
            Assert.Contains("Copyright", director.CopyrightText);
            Assert.True(director.InteractiveSupported && director.BatchSupported && director.StoringTranslationSupported);
            Assert.Equal(16, director.DisplayIcon.Width);
            // Default parameters are accepted, so the director itself does not filter language
            // pairs; the engine warns later for unmapped pairs.
            Assert.True(director.IsLanguagePairSupported(new LanguagePairSupportedParams()));
        }

        [Theory]
        [InlineData(EngineName.Baidu, "jp")]
        [InlineData(EngineName.Tencent, "ja")]
        [InlineData(EngineName.Aloe, "ja")]
        public void Batch_TranslatesEverySegmentInPlaceWithTheMappedCodes(string engineName, string code)
        {
            var notes = new List<string>();
            // The notes list must stay empty here, because the settings carry an activation and
            // eng-US to jpn is a mapped pair.
            IEngine2 engine = Host.Engine(Host.Settings(engineName), "eng-US", "jpn", notes);
            Segment[] segments = Segments(23);
            TranslationResult[] results = engine.CreateLookupSession().TranslateCorrectSegment(segments, null, null);
            Assert.Empty(notes);
            // The results must keep input order and map each code per engine; for example, with
            // Baidu, "jpn" becomes "jp", so "Text 0" must come back as "[jp] Text 0".
            Assert.Equal(segments.Select(s => "[" + code + "] " + s.PlainText), results.Select(r => r.Translation.PlainText));
            Assert.Equal(16, engine.SmallIcon.Width);
        }

        [Theory]
        [InlineData(EngineName.Baidu, "acme", "54001 Invalid Sign")]
        [InlineData(EngineName.Tencent, "acme", "AuthFailure.SignatureFailure")]
        [InlineData(EngineName.Aloe, "nobody", "Organization not found")]
        public void Batch_ServiceErrorLandsOnEverySlot(string engineName, string organization, string error)
        {
            var notes = new List<string>();
            // A wrong key, and for one engine an unknown organization, make the service refuse the
            // request.
            ISession session = Host.Engine(Host.Settings(engineName, organization: organization, key: "wrong"), "eng", "ger", notes).CreateLookupSession();
            TranslationResult[] results = session.TranslateCorrectSegment(Segments(12), null, null);
            // The same service error must reach each of the 12 result slots. GetBaseException
            // unwraps any wrapping exceptions, so the service's own text can be found.
            Assert.All(results, r => Assert.Contains(error, r.Exception.GetBaseException().Message));
        }

        [Fact]
        public void Lookup_SendsTextToTheServiceAndNotEmptyText()
        {
            var notes = new List<string>();
            ISession session = Host.Engine(Host.Settings(EngineName.Tencent), "eng", "fre", notes).CreateLookupSession();
            Assert.Equal("[fr] Hello", session.TranslateCorrectSegment(SegmentBuilder.CreateFromTrimmedStringAndITags("Hello", null), null, null).Translation.PlainText);
            // A source that is only whitespace yields an empty translation rather than a bracketed
            // echo.
            Assert.Equal("", session.TranslateCorrectSegment(SegmentBuilder.CreateFromTrimmedStringAndITags(" ", null), null, null).Translation.PlainText);
        }

        [Fact]
        public void Engine_WarnsWhenNotActivatedOrPairNotMapped()
        {
            var notes = new List<string>();
            ISession unmapped = Host.Engine(Host.Settings(EngineName.Baidu), "eng", "xyz", notes).CreateLookupSession();
            // Assert.Single returns the only note, so creating the engine must raise exactly one
            // warning.
            Assert.Contains(NotSupported, Assert.Single(notes));
            // For an unmapped pair, each result slot is null rather than carrying an exception.
            Assert.All(unmapped.TranslateCorrectSegment(Segments(2), null, null), Assert.Null);

            notes.Clear();
            // An empty activation gives the not-activated warning even though eng to jpn is
            // mapped.
            Host.Engine(Host.Settings(EngineName.Baidu, activation: ""), "eng", "jpn", notes);
            Assert.Contains(NotActivated, Assert.Single(notes));
        }

        static PluginSettings EditOptions(Host.Environment environment, PluginSettings stored, List<string> notes, string user, string password, string organization)
        {
            // Index 2 of the engine box is the entry the login test expects to be stored as Aloe.
            return Host.WithWindows(() => Host.Director(environment).EditOptions(null, stored), notes, form =>
            {
                form.Controls["tbUserName"].Text = user;
                form.Controls["tbPassword"].Text = password;
                form.Controls["tbOrganization"].Text = organization;
                ((ComboBox)form.Controls["cbEngine"]).SelectedIndex = 2;
                ((Button)form.Controls["btnOK"]).PerformClick();
                // If the dialog refuses OK, it stays open with no result; clicking Cancel closes
                // it, so EditOptions returns and the test cannot hang.
                if (form.DialogResult == DialogResult.None)
                    ((Button)form.Controls["btnCancel"]).PerformClick();
            });
        }

        [Fact]
        public void Options_LoginStoresEnteredValuesWithActivationRefused_AndTheEngineReadsThem()
        {
            var environment = new Host.Environment();
            var notes = new List<string>();
            PluginSettings returned = EditOptions(environment, Host.Settings(EngineName.Baidu), notes, "alice", "secret", "acme");
            Assert.Contains(NotActivated, Assert.Single(notes));
            // A successful login must raise exactly one availability change.
            Assert.Equal(1, environment.AvailabilityChanges);
            var options = new WeldaToOptions(returned);
            Assert.Equal(new[] { "alice", "secret", "acme", EngineName.Aloe }, new[] { options.GeneralSettings.UserName, options.SecureSettings.Password, options.GeneralSettings.Organization, options.GeneralSettings.Engine });
            // The password must appear only in the secure part of the settings, never in the
            // general text.
            Assert.DoesNotContain("secret", returned.GeneralSettings);
            // Login stores the entered fields but leaves the activation and both secret keys
            // empty, which is why the refused activation is noted.
            Assert.Equal(new[] { "", "", "" }, new[] { options.SecureSettings.Activation, options.SecureSettings.Baidu_SECRET_KEY, options.SecureSettings.TENCENT_SECRET_KEY });

            notes.Clear();
            ISession session = Host.Engine(returned, "eng", "zho-CN", notes).CreateLookupSession();
            Assert.Contains(NotActivated, Assert.Single(notes));
            // The engine still translates while unactivated, and it maps zho-CN to "zh".
            Assert.Equal("[zh] Hi", session.TranslateCorrectSegment(new[] { SegmentBuilder.CreateFromTrimmedStringAndITags("Hi", null) }, null, null)[0].Translation.PlainText);
        }

        [Theory]
        [InlineData("", "secret", "acme", "Username must not be empty")]
        [InlineData("alice", " ", "acme", "Password must not be empty")]
        [InlineData("alice", "secret", "", "Organization must not be empty")]
        [InlineData("alice", "secret", "nobody", "The orangization not existed")]
        public void Options_RefusesEmptyFieldsAndUnknownOrganization(string user, string password, string organization, string note)
        {
            var notes = new List<string>();
            var environment = new Host.Environment();
            PluginSettings stored = Host.Settings(EngineName.Tencent);
            PluginSettings returned = EditOptions(environment, stored, notes, user, password, organization);
            Assert.Equal(note, Assert.Single(notes));
            // Assert.Same demands the very object that was passed in, proving that a refused
            // dialog builds no new settings.
            Assert.Same(stored, returned);
            Assert.Equal(0, environment.AvailabilityChanges);
        }

        [Fact]
        public void Options_PortalUnreachableAtLoginShowsTheErrorAndKeepsTheDialogOpen()
        {
            var notes = new List<string>();
            var environment = new Host.Environment();
            PluginSettings stored = Host.Settings(EngineName.Tencent);
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            // The default proxy is process-wide, so this wrapper lets only the first request
            // through and makes the later portal call fail.
            WebRequest.DefaultWebProxy = new Host.FirstRequestOnlyProxy(proxy);
            try
            {
                Assert.Same(stored, EditOptions(environment, stored, notes, "alice", "secret", "acme"));
            }
            finally
            {
                // The proxy is restored in finally so that other tests never inherit the failing
                // proxy.
                WebRequest.DefaultWebProxy = proxy;
            }
            // The one note must be the connection error and not the unknown-organization message.
            Assert.NotEqual("The orangization not existed", Assert.Single(notes));
            Assert.Equal(0, environment.AvailabilityChanges);
        }

        [Fact]
        public void Options_CancelKeepsSettingsAndTheFormShowsStoredValuesAndHostTexts()
        {
            var environment = new Host.Environment();
            // A host-supplied text must override the dialog's own label for this key.
            environment.Texts["Formatting_Tags_Delivered_with_Source"] = "Host text";
            PluginSettings stored = Host.Settings(EngineName.Aloe);
            var shown = new List<string>();
            PluginSettings returned = Host.WithWindows(() => Host.Director(environment).EditOptions(null, stored), new List<string>(), form =>
            {
                var formatting = (ComboBox)form.Controls["cbFormattingTags"];
                // The values are captured before Cancel closes the form: the title, the user name,
                // the selected engine and both formatting options.
                shown.AddRange(new[] { form.Text, form.Controls["tbUserName"].Text, ((ComboBox)form.Controls["cbEngine"]).Text, formatting.Items[0].ToString(), formatting.Items[1].ToString() });
                ((Button)form.Controls["btnCancel"]).PerformClick();
            });
            Assert.Same(stored, returned);
            Assert.Equal(0, environment.AvailabilityChanges);
            // The title starts with the product name and version, and only the first formatting
            // option uses the host text.
            Assert.Equal(new[] { "GaltaLin MT (" + Common.productversion, "user", EngineName.Aloe, "Host text", "Formatting and tags not delivered (untagged)" }, shown);
        }
    }
}
