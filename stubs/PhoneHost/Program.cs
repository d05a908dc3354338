// Stand-in for the phone: installs the app from its manifest, starts it, then takes the person's
// commands one a line from standard input and shows the screen after each.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using WindowsPhone;

namespace PhoneHost
{
    public static class Program
    {
        private static readonly object input = new object();
        private static readonly TimeSpan busyLimit = TimeSpan.FromSeconds(60);

        public static int Main(string[] args)
        {
            // the phone's data folder holds the app's isolated store beside the phone's own state
            Environment.SetEnvironmentVariable("PHONE_DATA", Handset.DataFolder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Handset.DataFolder, "IsolatedStore"));

            Assembly app = FindApp();
            XElement manifest = XDocument.Load(app.GetManifestResourceStream("WMAppManifest.xml")).Root.Element("App");
            Handset.AppTitle = (string)manifest.Attribute("Title");
            if (args.Length == 2 && args[0] == "--agent")
            {
                return RunAgent(manifest, args[1]);
            }

            Handset.AskMessageBox = AskPerson;
            Handset.AppEnded = reason =>
            {
                Handset.Show("[app ended] " + reason);
                Environment.Exit(reason == "closed" ? 0 : 1);
            };
            Dispatcher phone = Deployment.Current.Dispatcher;
            phone.Invoke(() =>
            {
                Activator.CreateInstance(app.GetTypes().Single(t => typeof(Application).IsAssignableFrom(t)));
                PhoneApplicationService.Current.RaiseLaunching();
                string page = (string)manifest.Element("Tasks").Element("DefaultTask").Attribute("NavigationPage");
                PhoneApplicationFrame.Current.Navigate(new Uri("/" + page, UriKind.Relative));
            });
            Settle(phone);
            while (true)
            {
                string line = ReadLine();
                if (line == null)
                {
                    line = "quit";
                }
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                if (Console.IsInputRedirected)
                {
                    Handset.Show("> " + line);
                }
                Commands.Run(line.Trim(), phone);
                Settle(phone);
            }
        }

        internal static string ReadLine()
        {
            lock (input)
            {
                return Console.In.ReadLine();
            }
        }

        // runs the phone until nothing is queued and nothing is loading, then shows the screen
        internal static void Settle(Dispatcher phone)
        {
            if (!phone.WaitIdle(busyLimit))
            {
                Handset.Show("[still busy after " + busyLimit.TotalSeconds + " seconds]");
            }
            phone.Invoke(() => Handset.Show(Screen.Describe()));
        }

        private static int? AskPerson(string title, string text, System.Collections.Generic.IList<string> buttons)
        {
            Handset.Show("[message box] " + title + ": " + text);
            Handset.Show("  answer with the button's number: " + string.Join("  ", buttons.Select((b, i) => i + " " + b)));
            string answer = ReadLine();
            if (Console.IsInputRedirected)
            {
                Handset.Show("> " + answer);
            }
            return int.TryParse(answer?.Trim(), out int number) && number >= 0 && number < buttons.Count ? number : (int?)null;
        }

        // the assembly that carries the manifest
        private static Assembly FindApp()
        {
            foreach (string file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                try
                {
                    Assembly assembly = Assembly.LoadFrom(file);
                    if (assembly.GetManifestResourceNames().Contains("WMAppManifest.xml"))
                    {
                        return assembly;
                    }
                }
                catch (BadImageFormatException)
                {
                }
            }
            throw new InvalidOperationException("No app with a WMAppManifest.xml is installed");
        }

        // the phone runs the manifest's background agent in a process of its own
        internal static void StartAgent()
        {
            // The phone itself runs periodic agents on its own schedule; here an agent runs only
            // when this is called, and only for the first periodic task name returned.
            string name = ScheduledActionService.PeriodicTaskNames().FirstOrDefault();
            if (name == null)
            {
                Handset.Show("[agent] no periodic task is scheduled");
                return;
            }
            string self = Assembly.GetEntryAssembly().Location;
            var start = new ProcessStartInfo(Environment.ProcessPath) { RedirectStandardOutput = true, UseShellExecute = false };
            if (Path.GetFileNameWithoutExtension(Environment.ProcessPath) == "dotnet")
            {
                start.ArgumentList.Add(self);
            }
            start.ArgumentList.Add("--agent");
            start.ArgumentList.Add(name);
            using (Process agent = Process.Start(start))
            {
                string line;
                while ((line = agent.StandardOutput.ReadLine()) != null)
                {
                    Handset.Show(line);
                }
                agent.WaitForExit();
                Handset.Show(agent.ExitCode == 0 ? "[agent] " + name + " completed" : "[agent] " + name + " failed");
            }
        }

        private static int RunAgent(XElement manifest, string name)
        {
            XElement agent = manifest.Descendants("BackgroundServiceAgent").First();
            Type type = Assembly.Load((string)agent.Attribute("Source")).GetType((string)agent.Attribute("Type"), true);
            var instance = (ScheduledTaskAgent)Activator.CreateInstance(type);
            var task = (ScheduledTask)ScheduledActionService.Find(name);
            new Thread(() => instance.Invoke(task)) { IsBackground = true }.Start();
            return instance.Completed.Wait(TimeSpan.FromMinutes(2)) ? 0 : 1;
        }
    }
}
