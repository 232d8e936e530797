// Stand-in for WPF's PresentationFramework XAML reader and writer on Mono, which lacks WPF:
// XamlReader hands on to System.Xaml; XamlWriter writes WPF's XAML form itself. Not Microsoft code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;

namespace System.Windows.Markup
{
	public static class XamlReader
	{
		public static object Load(Stream stream)
		{
			return System.Xaml.XamlServices.Load(stream);
		}

		public static object Load(XmlReader reader)
		{
			return System.Xaml.XamlServices.Load(reader);
		}
	}

	public static class XamlWriter
	{
		public static string Save(object obj)
		{
			if (obj == null)
				throw new ArgumentNullException("obj");

			var text = new StringWriter(CultureInfo.InvariantCulture);
			var settings = new XmlWriterSettings();
			settings.OmitXmlDeclaration = true;
			settings.NewLineHandling = NewLineHandling.Entitize;
			using (XmlWriter xml = XmlWriter.Create(text, settings))
			{
				new Writer(xml, obj.GetType()).WriteElement(obj, true);
			}
			return text.ToString();
		}

		private sealed class Writer
		{
			private const string XamlNs = "http://schemas.microsoft.com/winfx/2006/xaml";

			// System types named in the XAML namespace (x:String...); other system types are s:Name.
			private static readonly string[] _xamlTypes = { "String", "Int32", "Double", "Boolean", "Object", "Byte", "Int16", "Int64", "Single", "Decimal", "Char" };

			private readonly XmlWriter _xml;
			private readonly Dictionary<string, string> _prefixes = new Dictionary<string, string>();

			public Writer(XmlWriter xml, Type rootType)
			{
				_xml = xml;
				_prefixes.Add(NamespaceOf(typeof(string)), "s");
				// An object at the top is in the default namespace, as WPF writes it.
				if (!IsSimple(rootType) && !rootType.IsArray && !_prefixes.ContainsKey(NamespaceOf(rootType)))
					_prefixes.Add(NamespaceOf(rootType), "");
			}

			public void WriteElement(object value, bool root)
			{
				Type type = value == null ? null : value.GetType();
				if (type == null)
					_xml.WriteStartElement("x", "Null", XamlNs);
				else if (type.IsArray)
				{
					_xml.WriteStartElement("x", "Array", XamlNs);
					_xml.WriteAttributeString("Type", TypeName(type.GetElementType()));
					WriteItems((IList)value);
				}
				else if ("".Equals(value))
				{
					// Mono's reader cannot make an empty x:String element; x:Static gives the same value.
					_xml.WriteStartElement("x", "Static", XamlNs);
					_xml.WriteAttributeString("MemberType", TypeName(type));
					_xml.WriteAttributeString("Member", "Empty");
				}
				else if (IsSimple(type))
				{
					WriteStartElement(type, "");
					string text = Format(value);
					if (text != String.Join(" ", text.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)))
						_xml.WriteAttributeString("xml", "space", null, "preserve");
					// Mono's reader drops whitespace-only text but keeps it in a CDATA section.
					if (text.Trim().Length == 0)
						_xml.WriteCData(text);
					else
						_xml.WriteString(text);
				}
				else
				{
					WriteStartElement(type, "");
					if (root)
						Declare("x", XamlNs);
					WriteMembers(value, type);
				}
				_xml.WriteEndElement();
			}

			private void WriteMembers(object obj, Type type)
			{
				var properties = new List<PropertyInfo>();
				var values = new List<object>();
				// Every public, readable, non-indexed property is written, even when it holds its
				// default value. WPF's XamlWriter leaves out a property whose value matches its
				// DefaultValueAttribute.
				foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
				{
					if (property.GetIndexParameters().Length == 0 && property.GetGetMethod() != null)
					{
						properties.Add(property);
						values.Add(property.GetValue(obj, null));
					}
				}

				// Attributes first: null and simple values of writable properties.
				for (int i = 0; i < properties.Count; i++)
				{
					if (properties[i].GetSetMethod() == null)
						continue;
					if (values[i] == null)
						_xml.WriteAttributeString(properties[i].Name, "{x:Null}");
					else if (IsSimple(values[i].GetType()))
					{
						string text = Format(values[i]);
						_xml.WriteAttributeString(properties[i].Name, text.StartsWith("{", StringComparison.Ordinal) ? "{}" + text : text);
					}
				}

				// Then property elements: objects and arrays of writable properties, the items of lists.
				for (int i = 0; i < properties.Count; i++)
				{
					object value = values[i];
					if (value == null || IsSimple(value.GetType()))
						continue;
					bool isList = value is IList && !value.GetType().IsArray;
					if (properties[i].GetSetMethod() == null && !isList)
						continue;

					WriteStartElement(type, "." + properties[i].Name);
					if (isList)
						WriteItems((IList)value);
					else
						WriteElement(value, false);
					_xml.WriteEndElement();
				}
			}

			private void WriteItems(IList items)
			{
				foreach (object item in items)
					WriteElement(item, false);
			}

			private void WriteStartElement(Type type, string suffix)
			{
				if (suffix.Length == 0 && IsXamlType(type))
					_xml.WriteStartElement("x", type.Name, XamlNs);
				else
					_xml.WriteStartElement(PrefixOf(type), type.Name + suffix, NamespaceOf(type));
			}

			// A type's name for an attribute value, its namespace declared on the current element if needed.
			private string TypeName(Type type)
			{
				if (IsXamlType(type))
					return "x:" + type.Name;
				string prefix = PrefixOf(type);
				Declare(prefix, NamespaceOf(type));
				return prefix.Length == 0 ? type.Name : prefix + ":" + type.Name;
			}

			private void Declare(string prefix, string ns)
			{
				if (_xml.LookupPrefix(ns) != prefix)
					_xml.WriteAttributeString("xmlns", prefix, null, ns);
			}

			private string PrefixOf(Type type)
			{
				string ns = NamespaceOf(type);
				string prefix;
				if (!_prefixes.TryGetValue(ns, out prefix))
				{
					prefix = "p" + _prefixes.Count;
					_prefixes.Add(ns, prefix);
				}
				return prefix;
			}

			private static bool IsXamlType(Type type)
			{
				return type.Namespace == "System" && type.Assembly == typeof(string).Assembly && Array.IndexOf(_xamlTypes, type.Name) >= 0;
			}

			private static string NamespaceOf(Type type)
			{
				return "clr-namespace:" + type.Namespace + ";assembly=" + type.Assembly.GetName().Name;
			}

			private static bool IsSimple(Type type)
			{
				return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
					|| type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid);
			}

			private static string Format(object value)
			{
				if (value is DateTime)
					return ((DateTime)value).ToString("yyyy-MM-dd'T'HH':'mm':'ss.FFFFFFFK", CultureInfo.InvariantCulture);
				if (value is double)
					return ((double)value).ToString("R", CultureInfo.InvariantCulture);
				if (value is float)
					return ((float)value).ToString("R", CultureInfo.InvariantCulture);
				return Convert.ToString(value, CultureInfo.InvariantCulture);
			}
		}
	}
}
