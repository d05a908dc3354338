// What the phone's screen shows, as text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace PhoneHost
{
    internal static class Screen
    {
        internal static string Describe()
        {
            var page = PhoneApplicationFrame.Current?.Content as PhoneApplicationPage;
            var text = new StringBuilder();
            if (page == null)
            {
                return "=== (no page) ===";
            }
            text.AppendLine("=== " + page.GetType().Name + " ===");
            ProgressIndicator progress = SystemTray.GetProgressIndicator(page);
            if (progress != null && progress.IsVisible && !string.IsNullOrWhiteSpace(progress.Text))
            {
                text.AppendLine("[progress] " + progress.Text.Trim());
            }
            Describe(page.Content as FrameworkElement, "", text);
            if (page.ApplicationBar != null && page.ApplicationBar.IsVisible)
            {
                text.AppendLine("appbar: " + string.Join(" | ", page.ApplicationBar.Buttons.Cast<ApplicationBarMenuItem>().Select(Item)));
                if (page.ApplicationBar.MenuItems.Count > 0)
                {
                    text.AppendLine("menu: " + string.Join(" | ", page.ApplicationBar.MenuItems.Cast<ApplicationBarMenuItem>().Select(Item)));
                }
            }
            return text.ToString().TrimEnd();
        }

        internal static string Tiles()
        {
            return "tiles:\n" + string.Join("\n", ShellTile.Load().Elements("tile").Select(t =>
                "  " + (string)t.Attribute("uri") + " \"" + (string)t.Attribute("title") + "\" front " + ((string)t.Attribute("background") ?? "-")
                + " back " + ((string)t.Attribute("backBackground") ?? "-") + " count " + ((string)t.Attribute("count") ?? "0")));
        }

        // the elements that the screen shows: the selected pivot item's only, none collapsed
        internal static IEnumerable<FrameworkElement> Shown(FrameworkElement element)
        {
            if (element == null || element.Visibility == Visibility.Collapsed)
            {
                yield break;
            }
            yield return element;
            IEnumerable<FrameworkElement> children = element is Pivot pivot ? new[] { pivot.SelectedItem as FrameworkElement } : element.VisualChildren();
            foreach (FrameworkElement child in children)
            {
                foreach (FrameworkElement shown in Shown(child))
                {
                    yield return shown;
                }
            }
        }

        private static string Item(ApplicationBarMenuItem item)
        {
            return item.IsEnabled ? item.Text : item.Text + " (disabled)";
        }

        private static void Describe(FrameworkElement element, string indent, StringBuilder text)
        {
            if (element == null || element.Visibility == Visibility.Collapsed)
            {
                return;
            }
            string line = Line(element);
            if (line != null)
            {
                text.AppendLine(indent + line);
            }
            string inner = line == null ? indent : indent + "  ";
            switch (element)
            {
                case Pivot pivot:
                    Describe(pivot.SelectedItem as FrameworkElement, inner, text);
                    return;
                case Selector list when !(element is Panorama):
                    for (int i = 0; i < list.Containers.Count; i++)
                    {
                        var item = new StringBuilder();
                        Describe(list.Containers[i], "", item);
                        if (list.Containers[i].Visibility != Visibility.Collapsed)
                        {
                            text.AppendLine(inner + i + ": " + string.Join("; ", item.ToString().Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0)));
                        }
                    }
                    return;
            }
            foreach (FrameworkElement child in element.VisualChildren())
            {
                Describe(child, inner, text);
            }
        }

        private static string Line(FrameworkElement element)
        {
            string name = string.IsNullOrEmpty(element.Name) ? "" : " " + element.Name;
            string disabled = element is Control control && !control.IsEnabled ? " (disabled)" : "";
            switch (element)
            {
                case TextBlock block:
                    return block.Text.Length == 0 ? null : "\"" + block.Text + "\"";
                case TextBox box:
                    return "TextBox" + name + ": \"" + box.Text + "\"" + disabled;
                case Button button:
                    return "Button" + name + " \"" + button.Content + "\"" + disabled;
                case ToggleSwitch toggle:
                    return "ToggleSwitch" + name + " " + (toggle.IsChecked == true ? "on" : "off") + " \"" + toggle.Header + "\"" + disabled;
                case RadioButton radio:
                    return "RadioButton" + name + " " + (radio.IsChecked == true ? "(o)" : "( )") + " \"" + radio.Content + "\"" + disabled;
                case CheckBox check:
                    return "CheckBox" + name + " " + (check.IsChecked == true ? "[x]" : "[ ]") + " \"" + check.Content + "\"" + disabled;
                case TimePicker time:
                    return "TimePicker" + name + " " + (time.Value.HasValue ? time.Value.Value.ToString("HH:mm") : "-");
                case HubTile tile:
                    return "HubTile" + name + " \"" + tile.Title + "\"";
                case WebBrowser browser:
                    return "WebBrowser" + name + ": " + (browser.Source?.ToString() ?? "-") + " \"" + browser.Title + "\"";
                case Image image:
                    return "Image" + name + " " + Picture(image);
                case ScrollViewer scroll when scroll.HorizontalOffset != 0 || scroll.VerticalOffset != 0:
                    return "ScrollViewer" + name + " scrolled to " + scroll.HorizontalOffset + "," + scroll.VerticalOffset;
                case Pivot pivot:
                    return (pivot is LockablePivot lockable && lockable.IsLocked ? "LockablePivot (locked)" : "Pivot") + name + " " + pivot.Title + ": "
                        + string.Join(" | ", pivot.Items.OfType<PivotItem>().Select(p => p == pivot.SelectedItem ? "[" + p.Header + "]" : Convert.ToString(p.Header)));
                case Panorama panorama:
                    return "Panorama" + name;
                case ListBox list:
                    return "ListBox" + name + " (" + list.Items.Count + " items)";
                default:
                    return null;
            }
        }

        private static string Picture(Image image)
        {
            var bitmap = image.Source as BitmapSource;
            if (bitmap == null)
            {
                return "(empty)";
            }
            string text = bitmap.PixelWidth + "x" + bitmap.PixelHeight + " px";
            if (!double.IsNaN(image.Width) || !double.IsNaN(image.Height))
            {
                text += ", shown " + image.ActualWidth + "x" + image.ActualHeight;
            }
            if (image.RenderTransform is CompositeTransform zoom && (zoom.ScaleX != 1 || zoom.TranslateX != 0 || zoom.TranslateY != 0))
            {
                text += ", zoom " + zoom.ScaleX + " at " + zoom.TranslateX + "," + zoom.TranslateY;
            }
            return text;
        }
    }
}
