/*
 * Test helpers that play the host. The static constructor starts StandInServices on a free local
 * port and makes it the default proxy of every WebRequest, so the plug-in's plain-http calls reach
 * it by host name. Director, Settings and Engine build a director, serialized settings and an
 * engine as the host would, and WithWindows runs code while a WinForms timer records and closes
 * message boxes. Tests run one at a time, and all share the one set of services and the
 * process-wide default proxy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using MemoQ.MTInterfaces;
using SelvoVo;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelvoVo.Tests
{
    /// <summary>
    /// Plays the host: starts the stand-in services once, points the plug-in's requests at them,
    /// and answers the windows the plug-in opens.
    /// </summary>
    static class Host
    {
        static Host()
        {
            // Port 0 lets the system choose a free port; the probe then releases it for the
            // services.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            StandInServices.Start(port, new[] { "acme" }, "bapp:bkey", "tid:tkey");
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", port);
        }

        public class Environment : IEnvironment
        {
            /// <summary>
            /// Looked up by key alone, with the namespace ignored; an unknown key gives null.
            /// </summary>
            public Dictionary<string, string> Texts = new Dictionary<string, string>();
            public int AvailabilityChanges;

            public string GetResourceString(string resourceNamespace, string key)
            {
                string text;
                return Texts.TryGetValue(key, out text) ? text : null;
            }

            public void PluginAvailabilityChanged()
            {
                AvailabilityChanges++;
            }
        }

        /// <summary>Lets the first request reach the services; later ones find nothing listening.</summary>
        public class FirstRequestOnlyProxy : IWebProxy
        {
            private readonly IWebProxy services;
            private int requests;

            public FirstRequestOnlyProxy(IWebProxy services)
            {
                this.services = services;
            }

            public ICredentials Credentials { get; set; }

            public Uri GetProxy(Uri destination)
            {
                // Each call counts, the first included: the first destination goes to the
                // services, and every later one to port 1 on the loopback address, where the
                // connection fails.
                return requests++ == 0 ? services.GetProxy(destination) : new Uri("http://127.0.0.1:1/");
            }

            public bool IsBypassed(Uri host)
            {
                return false;
            }
        }

        public static SelvoVoDirector Director(Environment environment = null)
        {
            var director = new SelvoVoDirector();
            director.Initialize(null);
            director.Environment = environment ?? new Environment();
            return director;
        }

        /// <summary>
        /// With the default key the secrets become "bkey" and "tkey", which match the credentials
        /// the services were started with; any other key makes Baidu and Tencent calls fail their
        /// checks.
        /// </summary>
        public static PluginSettings Settings(string engine, string activation = "Y", string organization = "acme", string key = "key")
        {
            return new WeldaToOptions(
                new WeldaToGeneralSettings { UserName = "user", Organization = organization, Engine = engine },
                new WeldaToSecureSetting { Password = "pass", Activation = activation, Baidu_APP_ID = "bapp", Baidu_SECRET_KEY = "b" + key, TENCENT_SECRET_ID = "tid", TENCENT_SECRET_KEY = "t" + key }
            ).GetSerializedSettings();
        }

        public static IEngine2 Engine(PluginSettings settings, string src, string trg, List<string> notes)
        {
            return WithWindows(() => Director().CreateEngine(new CreateEngineParams { SourceLangCode = src, TargetLangCode = trg, PluginSettings = settings }), notes);
        }

        /// <summary>
        /// Runs the action while a timer records and closes every message box, and hands every
        /// other window, once, to onForm.
        /// </summary>
        public static T WithWindows<T>(Func<T> action, List<string> notes, Action<Form> onForm = null)
        {
            // Remembers forms already passed to onForm, so each gets it only once.
            var seen = new HashSet<Form>();
            // A WinForms timer ticks on the UI thread and only while messages are pumped, for
            // instance inside a modal dialog's loop that the action opens.
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        // A form counts as a message box when its type has a non-public instance
                        // field msgbox_text; that text is recorded before the form is closed.
                        FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (text != null)
                        {
                            notes.Add((string)text.GetValue(form));
                            form.Close();
                        }
                        else if (seen.Add(form) && onForm != null)
                            form.BeginInvoke(onForm, form);
                    }
                };
                timer.Start();
                return action();
            }
        }
    }
}
