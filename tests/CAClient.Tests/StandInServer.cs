using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;

namespace CAClient.Tests
{
    /// <summary>
    /// Starts the stand-in server (stubs/server) once for the test run, with its own empty state,
    /// and reads the codes it writes to its log.
    /// </summary>
    public static class StandInServer
    {
        public const string BaseUrl = "http://127.0.0.1:5180";
        private static readonly List<string> Log = new List<string>();
        private static Process _process;

        public static string RepoRoot
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(dir, "CAClient.slnx")))
                    dir = Path.GetDirectoryName(dir);
                return dir;
            }
        }

        public static void EnsureStarted()
        {
            lock (Log)
            {
                if (_process != null)
                    return;
                ApplySettings();
                string stateDir = Path.Combine(Path.GetTempPath(), "caclient-tests-" + Guid.NewGuid().ToString("N"));
                var info = new ProcessStartInfo("dotnet", $"server.dll --urls \"{BaseUrl};http://127.0.0.1:80\" --DataDir \"{stateDir}\" --ParentPid {Process.GetCurrentProcess().Id}")
                {
                    WorkingDirectory = Path.Combine(RepoRoot, "stubs", "server", "bin", "Debug", "net10.0"),
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                };
                _process = Process.Start(info);
                _process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (Log) Log.Add(e.Data); };
                _process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (Log) Log.Add(e.Data); };
                _process.BeginOutputReadLine();
                _process.BeginErrorReadLine();
                AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { _process.Kill(); } catch { } };
            }
            for (int i = 0; i < 300; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", 5180))
                        return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new Exception("The stand-in server did not start: " + string.Join("\n", Log));
        }

        /// <summary>
        /// The program reads ApiUrl and the sign-in settings from its configuration: here those of
        /// the test assembly's App.config. Under Mono the first HTTP request reloads the
        /// configuration from the test host's own file, so they are applied again after it.
        /// </summary>
        public static void ApplySettings()
        {
            var settings = System.Configuration.ConfigurationManager.AppSettings;
            typeof(System.Collections.Specialized.NameObjectCollectionBase).GetProperty("IsReadOnly", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(settings, false);
            foreach (var add in System.Xml.Linq.XDocument.Load(typeof(StandInServer).Assembly.Location + ".config").Descendants("add"))
                settings[(string)add.Attribute("key")] = (string)add.Attribute("value");
        }

        /// <summary>
        /// The last code of the given kind ("One-time code", "E-mail confirmation code") logged for a user or address.
        /// </summary>
        public static string LastCode(string kind, string who)
        {
            lock (Log)
                return Log.Where(l => l.Contains(kind + " for " + who))
                          .Select(l => Regex.Match(l, @": (\w+)$").Groups[1].Value).LastOrDefault();
        }
    }
}
