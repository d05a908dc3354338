// Stand-in for Silverlight for Windows Phone: System.Windows (application, elements, message box).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using WindowsPhone;

namespace System.Windows
{
    public class Application
    {
        public Application()
        {
            Handset.Start();
            Current = this;
        }

        public static Application Current { get; private set; }

        public UIElement RootVisual { get; set; }

        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        public IList ApplicationLifetimeObjects { get; } = new List<object>();

        public SilverlightHost Host { get; } = new SilverlightHost();

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        // reads the embedded XAML that "/Assembly;component/path" names into the component
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string uri = resourceLocator.OriginalString.TrimStart('/');
            int split = uri.IndexOf(";component/", StringComparison.Ordinal);
            string assemblyName = uri.Substring(0, split);
            string path = uri.Substring(split + ";component/".Length);
            Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().First(a => a.GetName().Name == assemblyName);
            using (Stream xaml = assembly.GetManifestResourceStream(path))
            {
                Markup.XamlLoader.Load(component, xaml);
            }
        }

        internal bool RaiseUnhandledException(Exception exception)
        {
            var args = new ApplicationUnhandledExceptionEventArgs(exception, false);
            UnhandledException?.Invoke(this, args);
            return args.Handled;
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            ExceptionObject = ex;
            Handled = handled;
        }

        public Exception ExceptionObject { get; set; }

        public bool Handled { get; set; }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
    }

    public class Deployment : DependencyObject
    {
        private static readonly Deployment current = new Deployment();

        public static Deployment Current
        {
            get { return current; }
        }

        public new Dispatcher Dispatcher
        {
            get { return Dispatcher.Main; }
        }
    }

    public class DependencyObject
    {
        internal readonly Dictionary<string, object> AttachedValues = new Dictionary<string, object>();

        public Dispatcher Dispatcher
        {
            get { return Dispatcher.Main; }
        }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
    }

    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right,
        Stretch
    }

    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom,
        Stretch
    }

    public enum TextWrapping
    {
        NoWrap,
        Wrap
    }

    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            Handset.Show("[message] " + messageBoxText);
            // Unlike Silverlight's MessageBox.Show, which shows a modal dialog and returns the
            // button the user pressed, this stub only writes the text through Handset.Show and
            // always returns OK.
            return MessageBoxResult.OK;
        }
    }

    public struct Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }
    }

    public struct Thickness
    {
        public double Left, Top, Right, Bottom;
    }

    public struct Duration
    {
        public Duration(TimeSpan timeSpan)
        {
            TimeSpan = timeSpan;
        }

        /// <summary>
        /// Silverlight's Duration also offers Automatic, Forever and a HasTimeSpan check, while
        /// this stub only wraps a TimeSpan.
        /// </summary>
        public TimeSpan TimeSpan { get; }

        public static implicit operator Duration(TimeSpan timeSpan)
        {
            return new Duration(timeSpan);
        }
    }

    public class PropertyPath
    {
        public PropertyPath(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    public class DataTemplate
    {
        internal Markup.XamlTemplate Template;

        public DependencyObject LoadContent()
        {
            return (DependencyObject)Template.Create();
        }
    }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }

        public double Opacity { get; set; } = 1;

        public Transform RenderTransform { get; set; }

        public Point RenderTransformOrigin { get; set; }

        public event EventHandler<GestureEventArgs> Tap;

        public event KeyEventHandler KeyUp;

        public event RoutedEventHandler GotFocus;

        internal virtual void OnTap()
        {
            Tap?.Invoke(this, new GestureEventArgs());
        }

        internal void RaiseKeyUp(KeyEventArgs e)
        {
            KeyUp?.Invoke(this, e);
        }

        internal void RaiseGotFocus()
        {
            GotFocus?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class FrameworkElement : UIElement
    {
        private object dataContext;
        private bool hasDataContext;
        internal Markup.NameScope NameScope;
        internal readonly List<KeyValuePair<PropertyInfo, Binding>> Bindings = new List<KeyValuePair<PropertyInfo, Binding>>();
        private readonly HashSet<INotifyPropertyChanged> watchedSources = new HashSet<INotifyPropertyChanged>();

        public string Name { get; set; }

        public FrameworkElement Parent { get; internal set; }

        public double Width { get; set; } = double.NaN;

        public double Height { get; set; } = double.NaN;

        /// <summary>
        /// Silverlight computes ActualWidth and ActualHeight from layout, but this stub returns
        /// Width or Height as set, or 0 when unset (NaN), so stretched or auto-sized elements
        /// report 0.
        /// </summary>
        public virtual double ActualWidth
        {
            get { return double.IsNaN(Width) ? 0 : Width; }
        }

        public virtual double ActualHeight
        {
            get { return double.IsNaN(Height) ? 0 : Height; }
        }

        public Thickness Margin { get; set; }

        public HorizontalAlignment HorizontalAlignment { get; set; }

        public VerticalAlignment VerticalAlignment { get; set; }

        public object DataContext
        {
            get { return hasDataContext ? dataContext : Parent?.DataContext; }
            set
            {
                dataContext = value;
                hasDataContext = true;
                UpdateBindingsTree();
            }
        }

        public event RoutedEventHandler Loaded;

        public object FindName(string name)
        {
            for (FrameworkElement element = this; element != null; element = element.Parent)
            {
                if (element.NameScope != null)
                {
                    return element.NameScope.Find(name);
                }
            }
            return null;
        }

        // the children that the screen and the tree walks see
        internal virtual IEnumerable<FrameworkElement> VisualChildren()
        {
            return Enumerable.Empty<FrameworkElement>();
        }

        internal IEnumerable<FrameworkElement> Descendants()
        {
            foreach (FrameworkElement child in VisualChildren())
            {
                yield return child;
                foreach (FrameworkElement grandChild in child.Descendants())
                {
                    yield return grandChild;
                }
            }
        }

        internal void Adopt(object child)
        {
            if (child is FrameworkElement element)
            {
                element.Parent = this;
                element.UpdateBindingsTree();
            }
        }

        internal void RaiseLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs());
            foreach (FrameworkElement child in VisualChildren().ToList())
            {
                child.RaiseLoaded();
            }
        }

        internal void UpdateBindingsTree()
        {
            UpdateBindings();
            foreach (FrameworkElement child in VisualChildren().ToList())
            {
                child.UpdateBindingsTree();
            }
        }

        internal void UpdateBindings()
        {
            foreach (var binding in Bindings)
            {
                object source = binding.Value.ElementName != null ? FindName(binding.Value.ElementName) : DataContext;
                if (source == null)
                {
                    continue;
                }
                if (source is INotifyPropertyChanged notifying && watchedSources.Add(notifying))
                {
                    notifying.PropertyChanged += (s, e) => UpdateBindings();
                }
                object value = source;
                string path = binding.Value.Path?.Path;
                if (!string.IsNullOrEmpty(path))
                {
                    // Only a single property name on the source is looked up. A dotted path such
                    // as "A.B", which Silverlight bindings follow step by step, finds no property
                    // here, so the binding is skipped.
                    PropertyInfo property = source.GetType().GetProperty(path);
                    if (property == null)
                    {
                        continue;
                    }
                    value = property.GetValue(source);
                }
                binding.Key.SetValue(this, Markup.XamlLoader.ConvertValue(value, binding.Key.PropertyType));
            }
        }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }
}

namespace System.Windows.Data
{
    public class Binding
    {
        public Binding(string path)
        {
            Path = new PropertyPath(path);
        }

        public PropertyPath Path { get; set; }

        public string ElementName { get; set; }
    }
}

namespace System.Windows.Input
{
    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    public enum Key
    {
        None = 0,
        Enter = 3,
        Unknown = 255
    }

    public sealed class KeyEventArgs : RoutedEventArgs
    {
        public KeyEventArgs(Key key)
        {
            Key = key;
        }

        public Key Key { get; }
    }

    public sealed class GestureEventArgs : RoutedEventArgs
    {
    }
}

// Namespaces that the files import and use nothing from.
namespace System.Windows.Ink
{
    public class Stroke
    {
    }
}

namespace System.Windows.Documents
{
    public class Run
    {
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
    }
}

namespace System.Net.Browser
{
    public static class WebRequestCreator
    {
    }
}

namespace Microsoft.Xna.Framework
{
    public static class FrameworkDispatcher
    {
    }
}
