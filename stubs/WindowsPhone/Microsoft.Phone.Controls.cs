// Stand-in for Microsoft.Phone.Controls: the phone's controls and those of the Silverlight for Windows Phone toolkit.
using System;
using System.ComponentModel;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public class NavigatingEventArgs : CancelEventArgs
    {
        public NavigatingEventArgs(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; }
    }

    // loads pages (no rendering) and keeps their title
    public sealed class WebBrowser : Control
    {
        private static readonly HttpClient client = new HttpClient();

        public Uri Source { get; private set; }

        internal string Title { get; private set; } = "";

        public event EventHandler<NavigatingEventArgs> Navigating;

        public event EventHandler<NavigationEventArgs> Navigated;

        public event NavigationFailedEventHandler NavigationFailed;

        public void Navigate(Uri uri)
        {
            var navigating = new NavigatingEventArgs(uri);
            Navigating?.Invoke(this, navigating);
            if (navigating.Cancel)
            {
                return;
            }
            AsyncOperation operation = AsyncOperationManager.CreateOperation(null);
            Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage response = await client.GetAsync(uri))
                    {
                        string html = await response.Content.ReadAsStringAsync();
                        Uri final = response.RequestMessage.RequestUri;
                        operation.PostOperationCompleted(_ =>
                        {
                            Show(html, final);
                            Navigated?.Invoke(this, new NavigationEventArgs(null, final));
                        }, null);
                    }
                }
                catch (Exception exception)
                {
                    operation.PostOperationCompleted(_ => NavigationFailed?.Invoke(this, new NavigationFailedEventArgs(uri, exception)), null);
                }
            });
        }

        public void NavigateToString(string html)
        {
            Show(html, null);
        }

        private void Show(string html, Uri source)
        {
            Source = source;
            Match title = Regex.Match(html, "<title>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Title = title.Success ? title.Groups[1].Value.Trim() : "";
        }
    }

    public class Pivot : Selector
    {
        public Pivot()
        {
            SelectsFirst = true;
        }

        public object Title { get; set; }
    }

    public class LockablePivot : Pivot
    {
        public bool IsLocked { get; set; }
    }

    public class PivotItem : ContentControl
    {
        public object Header { get; set; }
    }

    public class Panorama : Selector
    {
        public object Title { get; set; }
    }

    public class PanoramaItem : ContentControl
    {
        public object Header { get; set; }
    }

    public class HubTile : Control
    {
        public string Title { get; set; }
    }

    public class WrapPanel : Panel
    {
    }

    public class MenuItem : Control
    {
        public object Header { get; set; }

        public event RoutedEventHandler Click;

        internal void RaiseClick()
        {
            Click?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class ContextMenu : ItemsControl
    {
    }

    public static class ContextMenuService
    {
        public static void SetContextMenu(DependencyObject element, ContextMenu value)
        {
            element.AttachedValues["ContextMenuService.ContextMenu"] = value;
            ((FrameworkElement)element).Adopt(value);
        }

        public static ContextMenu GetContextMenu(DependencyObject element)
        {
            element.AttachedValues.TryGetValue("ContextMenuService.ContextMenu", out object menu);
            return (ContextMenu)menu;
        }
    }

    public class GestureEventArgs : EventArgs
    {
        internal Point[] Positions = new Point[0];

        public Point GetPosition(UIElement relativeTo)
        {
            // The toolkit gives the touch point relative to the relativeTo element; this stub
            // ignores that element and returns the first stored point as is, or (0,0) when none is
            // stored.
            return Positions.Length > 0 ? Positions[0] : new Point();
        }
    }

    public class MultiTouchGestureEventArgs : GestureEventArgs
    {
        public Point GetPosition(UIElement relativeTo, int index)
        {
            // relativeTo is ignored here as well, and an index past the stored points throws
            // IndexOutOfRangeException.
            return Positions[index];
        }
    }

    public class PinchStartedGestureEventArgs : MultiTouchGestureEventArgs
    {
    }

    public class PinchGestureEventArgs : MultiTouchGestureEventArgs
    {
        public double DistanceRatio { get; internal set; }
    }

    public class DragDeltaGestureEventArgs : GestureEventArgs
    {
        public double HorizontalChange { get; internal set; }

        public double VerticalChange { get; internal set; }
    }

    public class GestureListener : DependencyObject
    {
        public event EventHandler<PinchStartedGestureEventArgs> PinchStarted;

        public event EventHandler<PinchGestureEventArgs> PinchDelta;

        public event EventHandler<PinchGestureEventArgs> PinchCompleted;

        public event EventHandler<DragDeltaGestureEventArgs> DragDelta;

        public event EventHandler<GestureEventArgs> DoubleTap;

        // two fingers 100 pixels apart around the element's centre move apart by ratio
        internal void Pinch(FrameworkElement element, double ratio)
        {
            double x = element.ActualWidth / 2, y = element.ActualHeight / 2;
            PinchStarted?.Invoke(element, new PinchStartedGestureEventArgs { Positions = new[] { new Point(x - 50, y), new Point(x + 50, y) } });
            var pinch = new PinchGestureEventArgs { DistanceRatio = ratio, Positions = new[] { new Point(x - 50 * ratio, y), new Point(x + 50 * ratio, y) } };
            PinchDelta?.Invoke(element, pinch);
            PinchCompleted?.Invoke(element, pinch);
        }

        internal void Drag(FrameworkElement element, double dx, double dy)
        {
            // No touch points are stored, so GetPosition on a drag here gives (0,0) rather than
            // where the finger is.
            DragDelta?.Invoke(element, new DragDeltaGestureEventArgs { HorizontalChange = dx, VerticalChange = dy });
        }

        internal void RaiseDoubleTap(FrameworkElement element)
        {
            // As with drags, no position is stored, so GetPosition on this double tap gives (0,0).
            DoubleTap?.Invoke(element, new GestureEventArgs());
        }
    }

    public static class GestureService
    {
        public static void SetGestureListener(DependencyObject element, GestureListener value)
        {
            element.AttachedValues["GestureService.GestureListener"] = value;
        }

        public static GestureListener GetGestureListener(DependencyObject element)
        {
            element.AttachedValues.TryGetValue("GestureService.GestureListener", out object listener);
            return (GestureListener)listener;
        }
    }

    public class ToggleSwitch : ToggleButton
    {
        public object Header { get; set; }
    }

    // tapping opens the picker page, as the toolkit's does; done there sets Value and goes back
    public class TimePicker : Control
    {
        public DateTime? Value { get; set; }

        public object Header { get; set; }

        internal override void OnTap()
        {
            base.OnTap();
            PhoneApplicationFrame.Current.ShowPage(new TimePickerPage(this), new Uri("/Microsoft.Phone.Controls.Toolkit;component/DateTimePickers/TimePickerPage.xaml", UriKind.Relative));
        }
    }

    internal class TimePickerPage : PhoneApplicationPage
    {
        private readonly TextBox time = new TextBox { Name = "TimeBox" };

        internal TimePickerPage(TimePicker picker)
        {
            NameScope = new NameScope();
            NameScope.Register(time.Name, time);
            time.Text = (picker.Value ?? DateTime.Now).ToString("HH:mm");
            var panel = new StackPanel();
            panel.Children.Add(new TextBlock { Text = "CHOOSE TIME (HH:mm)" });
            panel.Children.Add(time);
            Content = panel;
            var done = new ApplicationBarIconButton { Text = "done" };
            done.Click += (s, e) =>
            {
                // The toolkit's picker page offers spinning selectors; here the time is typed, and
                // text that TimeSpan.Parse cannot read throws from this handler.
                TimeSpan chosen = TimeSpan.Parse(time.Text);
                picker.Value = (picker.Value ?? DateTime.Now).Date + chosen;
                NavigationService.GoBack();
            };
            var cancel = new ApplicationBarIconButton { Text = "cancel" };
            cancel.Click += (s, e) => NavigationService.GoBack();
            var bar = new ApplicationBar();
            bar.Buttons.Add(done);
            bar.Buttons.Add(cancel);
            ApplicationBar = bar;
        }
    }
}
