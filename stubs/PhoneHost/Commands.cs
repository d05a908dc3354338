// The person's commands to the phone stand-in, one a line.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using WindowsPhone;

namespace PhoneHost
{
    internal static class Commands
    {
        internal const string Help = "tap NAME | type NAME TEXT | enter NAME | select LIST N | menu LIST N HEADER | appbar TEXT | pivot NAME ITEM | "
            + "pinch NAME RATIO | drag NAME DX DY | doubletap NAME | back | wait SECONDS | agent | tiles | quit";

        internal static void Run(string line, Dispatcher phone)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string rest = line.Substring(words[0].Length).Trim();
            switch (words[0])
            {
                case "wait":
                    phone.AdvanceTime(TimeSpan.FromSeconds(Number(words[1])), TimeSpan.FromSeconds(60));
                    return;
                case "agent":
                    Program.StartAgent();
                    return;
            }
            phone.Invoke(() =>
            {
                try
                {
                    OnPhone(words, rest);
                }
                catch (Exception exception) when ((exception is IndexOutOfRangeException || exception is FormatException || exception is ArgumentException) && !FromApp(exception))
                {
                    Handset.Show("[commands] " + Help);
                }
            });
        }

        // an exception thrown in the app's own code is the app's, not a mistyped command
        private static bool FromApp(Exception exception)
        {
            Assembly app = Application.Current.GetType().Assembly;
            return new StackTrace(exception).GetFrames().Any(f => f.GetMethod()?.DeclaringType?.Assembly == app);
        }

        private static void OnPhone(string[] words, string rest)
        {
            PhoneApplicationFrame frame = PhoneApplicationFrame.Current;
            var page = (PhoneApplicationPage)frame.Content;
            switch (words[0])
            {
                case "back":
                    frame.BackKey();
                    return;
                case "quit":
                    frame.Close();
                    return;
                case "tiles":
                    Handset.Show(Screen.Tiles());
                    return;
                case "appbar":
                    var item = page.ApplicationBar?.Buttons.Cast<ApplicationBarMenuItem>().Concat(page.ApplicationBar.MenuItems.Cast<ApplicationBarMenuItem>())
                        .FirstOrDefault(b => string.Equals(b.Text, rest, StringComparison.OrdinalIgnoreCase));
                    if (item == null || !item.IsEnabled)
                    {
                        Handset.Show("[no app bar item " + rest + "]");
                        return;
                    }
                    item.RaiseClick();
                    return;
            }
            var element = (page.FindName(words[1]) ?? Screen.Shown(page).OfType<Button>().FirstOrDefault(b => (b.Content as string) == rest)) as FrameworkElement;
            if (element == null)
            {
                Handset.Show("[nothing named " + words[1] + " on this page]");
                return;
            }
            string text = rest.Substring(Math.Min(rest.Length, words[1].Length)).Trim();
            switch (words[0])
            {
                case "tap":
                    element.OnTap();
                    break;
                case "type":
                    ((TextBox)element).Text = text;
                    break;
                case "enter":
                    element.RaiseKeyUp(new KeyEventArgs(Key.Enter));
                    break;
                case "select":
                    ((Selector)element).SelectedIndex = (int)Number(words[2]);
                    break;
                case "menu":
                    var list = (ItemsControl)element;
                    FrameworkElement container = list.Containers[(int)Number(words[2])];
                    string header = string.Join(" ", words.Skip(3));
                    MenuItem menuItem = new[] { container }.Concat(container.Descendants())
                        .Select(e => ContextMenuService.GetContextMenu(e)).Where(m => m != null)
                        .SelectMany(m => m.Items.OfType<MenuItem>()).FirstOrDefault(m => (string)m.Header == header);
                    if (menuItem == null)
                    {
                        Handset.Show("[no menu item " + header + "]");
                        return;
                    }
                    menuItem.RaiseClick();
                    break;
                case "pivot":
                    var pivot = (Selector)element;
                    if (pivot is LockablePivot lockable && lockable.IsLocked)
                    {
                        Handset.Show("[the screen is locked]");
                        return;
                    }
                    pivot.SelectedItem = pivot.Items.OfType<FrameworkElement>().FirstOrDefault(p => p.Name == text || Convert.ToString((p as PivotItem)?.Header) == text)
                        ?? throw new ArgumentException(text);
                    break;
                case "pinch":
                    GestureService.GetGestureListener(element).Pinch(element, Number(words[2]));
                    break;
                case "drag":
                    GestureService.GetGestureListener(element).Drag(element, Number(words[2]), Number(words[3]));
                    break;
                case "doubletap":
                    GestureService.GetGestureListener(element).RaiseDoubleTap(element);
                    break;
                default:
                    Handset.Show("[commands] " + Help);
                    break;
            }
        }

        private static double Number(string word)
        {
            return double.Parse(word, CultureInfo.InvariantCulture);
        }
    }
}
