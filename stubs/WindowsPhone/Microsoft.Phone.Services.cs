// Stand-in for the phone's services: launchers, scheduled agents, device and network state, licence,
// XNA message boxes and media library, and the application settings store.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using WindowsPhone;

namespace Microsoft.Phone.Tasks
{
    // a launcher shows what it opens; the app is deactivated meanwhile and activated on return
    internal static class Launcher
    {
        internal static void Open(string what)
        {
            Handset.Show("[launcher] " + what);
            // The return from the launcher follows at once here: Deactivated and Activated are
            // raised back to back on the dispatcher, whereas on the phone the app stays
            // deactivated until the person comes back to it.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                var page = PhoneApplicationFrame.Current?.Content as Page;
                var away = new NavigationEventArgs(null, new Uri("app://external/"));
                PhoneApplicationService.Current?.RaiseDeactivated();
                page?.NavigatedFrom(away);
                PhoneApplicationService.Current?.RaiseActivated();
                page?.NavigatedTo(new NavigationEventArgs(page, PhoneApplicationFrame.Current.CurrentSource));
            });
        }
    }

    public sealed class MarketplaceDetailTask
    {
        public void Show()
        {
            Launcher.Open("marketplace: details of " + Handset.AppTitle);
        }
    }

    public sealed class EmailComposeTask
    {
        public string Subject { get; set; }

        public string Body { get; set; }

        public void Show()
        {
            Launcher.Open("email: subject \"" + Subject + "\", body \"" + Body + "\"");
        }
    }

    public sealed class WebBrowserTask
    {
        public Uri Uri { get; set; }

        public void Show()
        {
            Launcher.Open("web browser: " + Uri);
        }
    }
}

namespace Microsoft.Phone.Scheduler
{
    public abstract class ScheduledAction
    {
        protected ScheduledAction(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public abstract class ScheduledTask : ScheduledAction
    {
        protected ScheduledTask(string name) : base(name)
        {
        }

        public string Description { get; set; }
    }

    public sealed class PeriodicTask : ScheduledTask
    {
        public PeriodicTask(string name) : base(name)
        {
        }
    }

    public sealed class ResourceIntensiveTask : ScheduledTask
    {
        public ResourceIntensiveTask(string name) : base(name)
        {
        }
    }

    // the phone's scheduled actions of this app, kept in the phone's data folder
    public static class ScheduledActionService
    {
        public static void Add(ScheduledAction action)
        {
            XElement actions = Load();
            if (Find(action.Name) != null)
            {
                throw new InvalidOperationException("BNS Error: The action is already scheduled: " + action.Name);
            }
            actions.Add(new XElement("action", new XAttribute("name", action.Name), new XAttribute("type", action.GetType().Name),
                new XAttribute("description", (action as ScheduledTask)?.Description ?? "")));
            actions.Save(Handset.Path("scheduled.xml"));
        }

        public static ScheduledAction Find(string name)
        {
            XElement action = Load().Elements("action").FirstOrDefault(a => (string)a.Attribute("name") == name);
            if (action == null)
            {
                return null;
            }
            ScheduledTask task = (string)action.Attribute("type") == "PeriodicTask" ? (ScheduledTask)new PeriodicTask(name) : new ResourceIntensiveTask(name);
            task.Description = (string)action.Attribute("description");
            return task;
        }

        public static void Remove(string name)
        {
            XElement actions = Load();
            if (Find(name) == null)
            {
                throw new InvalidOperationException("BNS Error: The action name does not exist: " + name);
            }
            actions.Elements("action").Where(a => (string)a.Attribute("name") == name).Remove();
            actions.Save(Handset.Path("scheduled.xml"));
        }

        internal static IEnumerable<string> PeriodicTaskNames()
        {
            return Load().Elements("action").Where(a => (string)a.Attribute("type") == "PeriodicTask").Select(a => (string)a.Attribute("name"));
        }

        private static XElement Load()
        {
            string file = Handset.Path("scheduled.xml");
            return File.Exists(file) ? XDocument.Load(file).Root : new XElement("actions");
        }
    }

    public abstract class BackgroundAgent
    {
        internal readonly ManualResetEventSlim Completed = new ManualResetEventSlim();

        protected BackgroundAgent()
        {
            Handset.Start();
        }

        protected void NotifyComplete()
        {
            Completed.Set();
        }
    }

    public abstract class ScheduledTaskAgent : BackgroundAgent
    {
        protected abstract void OnInvoke(ScheduledTask task);

        internal void Invoke(ScheduledTask task)
        {
            OnInvoke(task);
        }
    }
}

namespace Microsoft.Phone.Info
{
    public static class DeviceStatus
    {
        /// <summary>
        /// Returns only the managed heap size from GC.GetTotalMemory, whereas the phone reports all
        /// the memory that the app's process uses.
        /// </summary>
        public static long ApplicationCurrentMemoryUsage
        {
            get { return GC.GetTotalMemory(false); }
        }

        // what a Windows Phone 7 app may use
        public static long ApplicationMemoryUsageLimit
        {
            get { return 90L * 1024 * 1024; }
        }
    }
}

namespace Microsoft.Phone.Marketplace
{
    // this phone has not bought the app: it runs as a trial
    public sealed class LicenseInformation
    {
        /// <summary>
        /// Always true here, so the app always runs as a trial; on the phone this is true only
        /// under a trial licence.
        /// </summary>
        public bool IsTrial()
        {
            return true;
        }
    }
}

namespace Microsoft.Phone.Net.NetworkInformation
{
    public enum NetworkInterfaceType
    {
        None = 0,
        Ethernet = 6,
        Wireless80211 = 71,
        MobileBroadbandGsm = 145,
        MobileBroadbandCdma = 146
    }

    public static class NetworkInterface
    {
        // the phone is on its wifi
        public static NetworkInterfaceType NetworkInterfaceType
        {
            get { return NetworkInterfaceType.Wireless80211; }
        }
    }
}

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        None,
        Error,
        Warning,
        Alert
    }

    internal sealed class MessageBoxResult : IAsyncResult
    {
        internal int? Answer;

        public object AsyncState { get; set; }

        public WaitHandle AsyncWaitHandle { get; } = new ManualResetEvent(true);

        public bool CompletedSynchronously
        {
            get { return true; }
        }

        public bool IsCompleted
        {
            get { return true; }
        }
    }

    public static class Guide
    {
        // shows title, text and buttons; the person answers with the button's number
        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            // Asks at once and calls the callback before returning, whereas XNA shows the box
            // asynchronously and returns first; focusButton and icon are ignored here.
            var result = new MessageBoxResult { AsyncState = state, Answer = Handset.AskMessageBox(title, text, buttons.ToList()) };
            callback?.Invoke(result);
            return result;
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return ((MessageBoxResult)result).Answer;
        }
    }
}

namespace Microsoft.Xna.Framework.Media
{
    public sealed class MediaLibrary
    {
        // writes the picture into the phone's saved pictures
        public void SavePicture(string name, Stream source)
        {
            // Returns nothing here, whereas XNA's SavePicture returns the saved Picture.
            string folder = Handset.Path("SavedPictures");
            Directory.CreateDirectory(folder);
            using (FileStream file = File.Create(Path.Combine(folder, name)))
            {
                source.CopyTo(file);
            }
            Handset.Show("[saved picture] " + name);
        }
    }
}

namespace System.IO.IsolatedStorage
{
    // the app's settings, kept in its isolated store
    public sealed class IsolatedStorageSettings
    {
        private const string FileName = "__ApplicationSettings";
        private static IsolatedStorageSettings applicationSettings;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings
        {
            get { return applicationSettings ?? (applicationSettings = Load()); }
        }

        public object this[string key]
        {
            get { return values[key]; }
            set
            {
                // Each assignment writes the whole store at once here, whereas the phone keeps
                // changes in memory until Save is called or the app closes.
                values[key] = value;
                Save();
            }
        }

        public bool Contains(string key)
        {
            return values.ContainsKey(key);
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            if (values.TryGetValue(key, out object stored))
            {
                value = (T)stored;
                return true;
            }
            value = default(T);
            return false;
        }

        public void Save()
        {
            var root = new XElement("settings", values.Select(v => new XElement("setting",
                new XAttribute("key", v.Key), new XAttribute("type", v.Value.GetType().FullName),
                Convert.ToString(v.Value, CultureInfo.InvariantCulture))));
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (IsolatedStorageFileStream file = store.OpenFile(FileName, FileMode.Create))
            {
                root.Save(file);
            }
        }

        private static IsolatedStorageSettings Load()
        {
            var settings = new IsolatedStorageSettings();
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (store.FileExists(FileName))
                {
                    using (IsolatedStorageFileStream file = store.OpenFile(FileName, FileMode.Open))
                    {
                        foreach (XElement setting in XDocument.Load(file).Root.Elements())
                        {
                            // Values come back from text through Convert.ChangeType, so only
                            // simple convertible types survive a restart here, unlike the phone,
                            // which serializes values as data contracts.
                            settings.values[(string)setting.Attribute("key")] = Convert.ChangeType(setting.Value, Type.GetType((string)setting.Attribute("type")), CultureInfo.InvariantCulture);
                        }
                    }
                }
            }
            return settings;
        }
    }
}
