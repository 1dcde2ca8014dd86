// Stand-in for Silverlight's XAML parser behind Application.LoadComponent: reads an embedded .xaml onto
// its component with the plain subset the app's views use.
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace System.Windows
{
    internal static class XamlLoader
    {
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        /// <summary>
        /// The root element of the embedded XAML that a "/Assembly;component/X.xaml" or "/X.xaml" address names, or null.
        /// </summary>
        internal static XElement Read(Assembly assembly, Uri address)
        {
            using (var stream = assembly.GetManifestResourceStream(Regex.Replace(address.OriginalString, "^/([^;/]*;component/)?", "")))
            {
                return stream == null ? null : XElement.Load(stream);
            }
        }

        internal static void Load(object component, Uri resourceLocator)
        {
            Fill(component, Read(component.GetType().Assembly, resourceLocator), component);
        }

        /// <summary>
        /// Sets the element's attributes and children on target; x:Names and event handlers belong to root.
        /// </summary>
        private static void Fill(object target, XElement element, object root)
        {
            var type = target.GetType();
            foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name != X + "Class" && a.Name != X + "Key"))
            {
                var handler = type.GetEvent(attribute.Name.LocalName);
                if (attribute.Name == X + "Name")
                    ((FrameworkElement)root).Names[attribute.Value] = target;
                else if (handler != null)
                    handler.AddEventHandler(target, Delegate.CreateDelegate(handler.EventHandlerType, root, attribute.Value));
                else
                {
                    var property = type.GetProperty(attribute.Name.LocalName);
                    property.SetValue(target, Value(attribute.Value, property.PropertyType));
                }
            }
            foreach (var child in element.Elements())
            {
                var dot = child.Name.LocalName.IndexOf('.');
                if (dot < 0)
                    Add(target, type.GetProperty("Children") ?? type.GetProperty("Buttons") ?? type.GetProperty("Content"), child, root);
                else
                    foreach (var item in child.Elements())
                        Add(target, type.GetProperty(child.Name.LocalName.Substring(dot + 1)), item, root);
            }
        }

        /// <summary>
        /// Creates the element and puts it in the property: by x:Key in a dictionary, at the end of a list,
        /// or as its value.
        /// </summary>
        private static void Add(object target, PropertyInfo property, XElement element, object root)
        {
            var ns = element.Name.NamespaceName;
            ns = ns.StartsWith("clr-namespace:") ? ns.Substring(14).Split(';')[0] : "System.Windows.Controls";
            var child = Activator.CreateInstance(root.GetType().Assembly.GetType(ns + "." + element.Name.LocalName, true));
            Fill(child, element, root);
            var value = property.GetValue(target);
            if (value is IDictionary)
                ((IDictionary)value)[(string)element.Attribute(X + "Key")] = child;
            else if (value is IList)
                ((IList)value).Add(child);
            else
                property.SetValue(target, child);
        }

        private static object Value(string text, Type type)
        {
            var resource = Regex.Match(text, @"^\{StaticResource (\w+)\}$");
            var binding = Regex.Match(text, @"^\{Binding Path=([\w.]+), Source=\{StaticResource (\w+)\}\}$");
            if (resource.Success)
                return Application.Current.Resources[resource.Groups[1].Value];
            if (binding.Success)
                return binding.Groups[1].Value.Split('.').Aggregate(Application.Current.Resources[binding.Groups[2].Value],
                    (source, name) => source.GetType().GetProperty(name).GetValue(source));
            if (type.IsEnum)
                return Enum.Parse(type, text);
            if (type == typeof(Uri))
                return new Uri(text, UriKind.RelativeOrAbsolute);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
