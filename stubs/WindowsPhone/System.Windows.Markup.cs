// Stand-in for Silverlight's XAML parser: Application.LoadComponent reads a page's XAML into objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    internal class NameScope
    {
        private readonly Dictionary<string, object> names = new Dictionary<string, object>();

        internal void Register(string name, object element)
        {
            names[name] = element;
        }

        internal object Find(string name)
        {
            names.TryGetValue(name, out object element);
            return element;
        }
    }

    // a DataTemplate's content, made anew for each use
    internal class XamlTemplate
    {
        internal XElement Element;
        internal object Component;

        internal object Create()
        {
            var scope = new NameScope();
            object root = XamlLoader.Create(Element, Component, scope);
            if (root is FrameworkElement element)
            {
                element.NameScope = scope;
            }
            return root;
        }
    }

    internal static class XamlLoader
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly string[] PresentationNamespaces =
        {
            "System.Windows.Controls", "System.Windows", "System.Windows.Media", "System.Windows.Media.Animation", "System.Windows.Media.Imaging"
        };

        internal static void Load(object component, Stream xaml)
        {
            XElement root = XDocument.Load(xaml).Root;
            var scope = new NameScope();
            if (component is FrameworkElement element)
            {
                element.NameScope = scope;
            }
            Apply(root, component, component, scope);
            if (component is FrameworkElement loaded)
            {
                loaded.UpdateBindingsTree();
            }
        }

        internal static object Create(XElement element, object component, NameScope scope)
        {
            Type type = ResolveType(element.Name);
            object instance = Activator.CreateInstance(type);
            if (instance is DataTemplate template)
            {
                template.Template = new XamlTemplate { Element = element.Elements().First(), Component = component };
                return instance;
            }
            // An ItemsPanelTemplate comes back empty here, because its child element is neither
            // read nor kept. Silverlight builds the panel that the template describes.
            if (instance is Controls.ItemsPanelTemplate)
            {
                return instance;
            }
            Apply(element, instance, component, scope);
            return instance;
        }

        private static void Apply(XElement element, object target, object component, NameScope scope)
        {
            Type type = target.GetType();
            foreach (XAttribute attribute in element.Attributes())
            {
                if (attribute.IsNamespaceDeclaration)
                {
                    continue;
                }
                string name = attribute.Name.LocalName;
                if (attribute.Name.Namespace == X)
                {
                    if (name == "Name")
                    {
                        SetName(target, attribute.Value, scope);
                    }
                    continue;
                }
                if (name.Contains('.'))
                {
                    string[] parts = name.Split('.');
                    XNamespace ns = attribute.Name.Namespace == XNamespace.None ? element.GetDefaultNamespace() : attribute.Name.Namespace;
                    SetAttached(ResolveType(ns + parts[0]), parts[1], target, attribute.Value);
                    continue;
                }
                EventInfo eventInfo = type.GetEvent(name);
                if (eventInfo != null)
                {
                    MethodInfo handler = component.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    eventInfo.AddEventHandler(target, Delegate.CreateDelegate(eventInfo.EventHandlerType, component, handler));
                    continue;
                }
                if (name == "Name")
                {
                    SetName(target, attribute.Value, scope);
                    continue;
                }
                PropertyInfo property = type.GetProperty(name);
                // Values that start with {StaticResource are skipped, so the property keeps its
                // default. Silverlight looks the key up in the resources instead.
                if (property == null || attribute.Value.StartsWith("{StaticResource", StringComparison.Ordinal))
                {
                    continue;
                }
                if (attribute.Value.StartsWith("{Binding", StringComparison.Ordinal))
                {
                    ((FrameworkElement)target).Bindings.Add(new KeyValuePair<PropertyInfo, Binding>(property, ParseBinding(attribute.Value)));
                    continue;
                }
                property.SetValue(target, ConvertValue(attribute.Value, property.PropertyType));
            }

            foreach (XElement child in element.Elements())
            {
                string name = child.Name.LocalName;
                if (name.Contains('.'))
                {
                    string[] parts = name.Split('.');
                    Type owner = ResolveType(child.Name.Namespace + parts[0]);
                    List<object> values = child.Elements().Select(e => Create(e, component, scope)).ToList();
                    if (!owner.IsAssignableFrom(type))
                    {
                        SetAttached(owner, parts[1], target, values.Single());
                        continue;
                    }
                    PropertyInfo property = type.GetProperty(parts[1]);
                    if (typeof(IList).IsAssignableFrom(property.PropertyType) && property.GetValue(target) is IList list)
                    {
                        values.ForEach(v => list.Add(v));
                    }
                    else if (values.Count > 0)
                    {
                        property.SetValue(target, values.Single());
                    }
                    continue;
                }
                AddContent(target, Create(child, component, scope));
            }
        }

        private static void SetName(object target, string name, NameScope scope)
        {
            if (target is FrameworkElement element)
            {
                element.Name = name;
            }
            scope.Register(name, target);
        }

        private static void AddContent(object target, object content)
        {
            var attribute = target.GetType().GetCustomAttribute<ContentPropertyAttribute>(true);
            PropertyInfo property = target.GetType().GetProperty(attribute.Name);
            if (property.GetValue(target) is IList list && !(content is IList))
            {
                list.Add(content);
            }
            else
            {
                property.SetValue(target, content);
            }
        }

        private static void SetAttached(Type owner, string property, object target, object value)
        {
            MethodInfo setter = owner.GetMethod("Set" + property, BindingFlags.Public | BindingFlags.Static);
            if (setter == null)
            {
                ((DependencyObject)target).AttachedValues[owner.Name + "." + property] = value;
                return;
            }
            Type valueType = setter.GetParameters()[1].ParameterType;
            setter.Invoke(null, new[] { target, value is string text ? ConvertValue(text, valueType) : value });
        }

        private static Binding ParseBinding(string text)
        {
            string[] parts = text.Trim('{', '}').Substring("Binding".Length).Split(',');
            var binding = new Binding(null);
            // Only ElementName=, Path= and a bare path are read, and other settings such as Mode
            // or Converter are dropped. Silverlight's Binding markup applies those settings too.
            foreach (string part in parts.Select(p => p.Trim()).Where(p => p.Length > 0))
            {
                if (part.StartsWith("ElementName=", StringComparison.Ordinal))
                {
                    binding.ElementName = part.Substring("ElementName=".Length);
                }
                else if (part.StartsWith("Path=", StringComparison.Ordinal))
                {
                    binding.Path = new PropertyPath(part.Substring("Path=".Length));
                }
                else if (!part.Contains('='))
                {
                    binding.Path = new PropertyPath(part);
                }
            }
            return binding;
        }

        private static Type ResolveType(XName name)
        {
            string ns = name.NamespaceName;
            IEnumerable<string> namespaces = ns.StartsWith("clr-namespace:", StringComparison.Ordinal)
                ? new[] { ns.Substring("clr-namespace:".Length).Split(';')[0] }
                : PresentationNamespaces;
            foreach (string candidate in namespaces)
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type type = assembly.GetType(candidate + "." + name.LocalName);
                    if (type != null)
                    {
                        return type;
                    }
                }
            }
            throw new InvalidOperationException("XAML names an unknown type: " + name);
        }

        internal static object ConvertValue(object value, Type type)
        {
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || target.IsInstanceOfType(value))
            {
                return value;
            }
            if (!(value is string text))
            {
                return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            }
            if (target == typeof(object))
            {
                return text;
            }
            if (target.IsEnum)
            {
                return Enum.Parse(target, text, true);
            }
            if (target == typeof(double))
            {
                return text == "Auto" ? double.NaN : double.Parse(text, CultureInfo.InvariantCulture);
            }
            if (target == typeof(Uri))
            {
                return new Uri(text, UriKind.RelativeOrAbsolute);
            }
            if (target == typeof(Point))
            {
                string[] xy = text.Split(',');
                return new Point(double.Parse(xy[0], CultureInfo.InvariantCulture), double.Parse(xy[1], CultureInfo.InvariantCulture));
            }
            if (target == typeof(Thickness))
            {
                // Only one or four numbers are read. Silverlight's Thickness also accepts two
                // numbers, a left-right value and a top-bottom value.
                double[] sides = text.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                return sides.Length == 1
                    ? new Thickness { Left = sides[0], Top = sides[0], Right = sides[0], Bottom = sides[0] }
                    : new Thickness { Left = sides[0], Top = sides[1], Right = sides[2], Bottom = sides[3] };
            }
            if (target == typeof(Media.Brush))
            {
                // The brush text is ignored and a blank Brush is returned. Silverlight turns a
                // colour name or hex value into a SolidColorBrush.
                return new Media.Brush();
            }
            return Convert.ChangeType(text, target, CultureInfo.InvariantCulture);
        }
    }
}
