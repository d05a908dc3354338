// Stand-in for Microsoft.Phone.Shell: system tray, application bar, the app's lifetime, tiles and toasts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using WindowsPhone;

namespace Microsoft.Phone.Shell
{
    public class ProgressIndicator : DependencyObject
    {
        public string Text { get; set; }

        public bool IsVisible { get; set; }

        public bool IsIndeterminate { get; set; }
    }

    // the tray's settings are the page's that is shown
    public static class SystemTray
    {
        public static bool IsVisible { get; set; }

        public static double Opacity { get; set; }

        public static Color BackgroundColor { get; set; }

        public static ProgressIndicator ProgressIndicator
        {
            get { return GetProgressIndicator(PhoneApplicationFrame.Current?.Content as DependencyObject); }
            set { SetProgressIndicator(PhoneApplicationFrame.Current?.Content as DependencyObject, value); }
        }

        public static void SetIsVisible(DependencyObject element, bool isVisible)
        {
            element.AttachedValues["SystemTray.IsVisible"] = isVisible;
        }

        public static void SetProgressIndicator(DependencyObject element, ProgressIndicator progressIndicator)
        {
            element.AttachedValues["SystemTray.ProgressIndicator"] = progressIndicator;
        }

        public static ProgressIndicator GetProgressIndicator(DependencyObject element)
        {
            object indicator = null;
            element?.AttachedValues.TryGetValue("SystemTray.ProgressIndicator", out indicator);
            return (ProgressIndicator)indicator;
        }
    }

    public enum ApplicationBarMode
    {
        Default,
        Minimized
    }

    public interface IApplicationBar
    {
        bool IsVisible { get; set; }

        IList Buttons { get; }

        IList MenuItems { get; }
    }

    [ContentProperty("Buttons")]
    public class ApplicationBar : IApplicationBar
    {
        public bool IsVisible { get; set; } = true;

        public bool IsMenuEnabled { get; set; } = true;

        public ApplicationBarMode Mode { get; set; }

        public IList Buttons { get; } = new List<object>();

        public IList MenuItems { get; } = new List<object>();
    }

    public class ApplicationBarMenuItem
    {
        public string Text { get; set; }

        public bool IsEnabled { get; set; } = true;

        public event EventHandler Click;

        internal void RaiseClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
        public Uri IconUri { get; set; }
    }

    public enum IdleDetectionMode
    {
        Enabled,
        Disabled
    }

    public sealed class LaunchingEventArgs : EventArgs
    {
    }

    public sealed class ClosingEventArgs : EventArgs
    {
    }

    public sealed class ActivatedEventArgs : EventArgs
    {
    }

    public sealed class DeactivatedEventArgs : EventArgs
    {
    }

    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }

        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;

        public event EventHandler<ClosingEventArgs> Closing;

        public event EventHandler<ActivatedEventArgs> Activated;

        public event EventHandler<DeactivatedEventArgs> Deactivated;

        internal void RaiseLaunching()
        {
            Launching?.Invoke(this, new LaunchingEventArgs());
        }

        internal void RaiseClosing()
        {
            Closing?.Invoke(this, new ClosingEventArgs());
        }

        internal void RaiseActivated()
        {
            Activated?.Invoke(this, new ActivatedEventArgs());
        }

        internal void RaiseDeactivated()
        {
            Deactivated?.Invoke(this, new DeactivatedEventArgs());
        }
    }

    public abstract class ShellTileData
    {
        public string Title { get; set; }
    }

    public class StandardTileData : ShellTileData
    {
        public Uri BackgroundImage { get; set; }

        public Uri BackBackgroundImage { get; set; }

        public int? Count { get; set; }

        public string BackTitle { get; set; }

        public string BackContent { get; set; }
    }

    // the start screen's tiles of this app, kept in the phone's data folder; the app's own tile comes first
    public sealed class ShellTile
    {
        private XElement record;

        private ShellTile(XElement record)
        {
            this.record = record;
            NavigationUri = new Uri((string)record.Attribute("uri"), UriKind.Relative);
        }

        public Uri NavigationUri { get; }

        public static IEnumerable<ShellTile> ActiveTiles
        {
            get { return Load().Elements("tile").Select(t => new ShellTile(t)).ToList(); }
        }

        public static void Create(Uri navigationUri, ShellTileData initialData)
        {
            XElement tiles = Load();
            if (tiles.Elements("tile").Any(t => (string)t.Attribute("uri") == navigationUri.OriginalString))
            {
                throw new InvalidOperationException("Tiles can only be created once: " + navigationUri);
            }
            var tile = new XElement("tile", new XAttribute("uri", navigationUri.OriginalString));
            Fill(tile, initialData);
            tiles.Add(tile);
            Save(tiles);
        }

        public void Update(ShellTileData data)
        {
            XElement tiles = Load();
            XElement tile = tiles.Elements("tile").First(t => (string)t.Attribute("uri") == NavigationUri.OriginalString);
            Fill(tile, data);
            Save(tiles);
        }

        public void Delete()
        {
            XElement tiles = Load();
            tiles.Elements("tile").Where(t => (string)t.Attribute("uri") == NavigationUri.OriginalString).Remove();
            Save(tiles);
        }

        internal static XElement Load()
        {
            string file = Handset.Path("tiles.xml");
            if (!File.Exists(file))
            {
                return new XElement("tiles", new XElement("tile", new XAttribute("uri", "/"), new XAttribute("title", Handset.AppTitle)));
            }
            return XDocument.Load(file).Root;
        }

        private static void Save(XElement tiles)
        {
            tiles.Save(Handset.Path("tiles.xml"));
        }

        private static void Fill(XElement tile, ShellTileData data)
        {
            var standard = (StandardTileData)data;
            Set(tile, "title", data.Title);
            Set(tile, "background", standard.BackgroundImage?.OriginalString);
            Set(tile, "backBackground", standard.BackBackgroundImage?.OriginalString);
            Set(tile, "count", standard.Count?.ToString());
            Set(tile, "backTitle", standard.BackTitle);
            Set(tile, "backContent", standard.BackContent);
        }

        private static void Set(XElement tile, string name, string value)
        {
            if (value != null)
            {
                tile.SetAttributeValue(name, value);
            }
        }
    }

    public class ShellToast
    {
        public string Title { get; set; }

        public string Content { get; set; }

        public Uri NavigationUri { get; set; }

        public void Show()
        {
            // Always shows the toast here, whereas the phone shows a ShellToast only while the app
            // is not in the foreground, for example from a background agent.
            Handset.Show("[toast] " + Title + ": " + Content);
        }
    }

    /// <summary>
    /// Has no members here, so nothing is ever scheduled, unlike the phone's class, which refreshes
    /// a tile's background image on a recurrence.
    /// </summary>
    public class ShellTileSchedule
    {
    }
}
