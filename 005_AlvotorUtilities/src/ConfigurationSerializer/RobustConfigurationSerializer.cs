/*
 * Reflects over a configuration type and maps each member marked with
 * RobustConfigurationMemberAttribute to one child element under a root named by the contract
 * attribute. Serialize walks Members and writes each value in invariant form through WriteValue
 * and ToText. Deserialize loads the XML, creates the type, finds each member's element and
 * converts it back through TryRead and TryParse. Both sides rely on Members returning the same
 * names in the same order, and on ToText and TryParse agreeing on formats.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Xml;

namespace Alvotor.Utilities.ConfigurationSerializer {
	/// <summary>
	/// Writes the members of a [RobustConfigurationContract] type that carry [RobustConfigurationMember]
	/// as XML elements, and reads them back. Reading is robust: a missing or unreadable element leaves
	/// the member at its DefaultValue, or else at the value the type's constructor gave it.
	/// </summary>
	public class RobustConfigurationSerializer {
		private readonly Type _type;

		public RobustConfigurationSerializer(Type type) {
			if (type == null) throw new ArgumentNullException("type");
			_type = type;
		}

		/// <summary>
		/// Base types come first because each type in the chain is inserted at the front.
		/// DeclaredOnly keeps an inherited member from being seen twice, and NonPublic lets private
		/// fields and properties take part.
		/// </summary>
		private static IEnumerable<KeyValuePair<MemberInfo, RobustConfigurationMemberAttribute>> Members(Type type) {
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			var chain = new List<Type>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
			foreach (Type t in chain) {
				foreach (MemberInfo m in t.GetFields(flags).Cast<MemberInfo>().Concat(t.GetProperties(flags))) {
					var attr = (RobustConfigurationMemberAttribute) Attribute.GetCustomAttribute(m, typeof(RobustConfigurationMemberAttribute));
					if (attr != null) yield return new KeyValuePair<MemberInfo, RobustConfigurationMemberAttribute>(m, attr);
				}
			}
		}

		private static Type MemberType(MemberInfo m) {
			return m is FieldInfo ? ((FieldInfo) m).FieldType : ((PropertyInfo) m).PropertyType;
		}

		/// <summary>
		/// A type without the contract attribute gets a default one, so the root element falls back
		/// to the type's name.
		/// </summary>
		private RobustConfigurationContractAttribute Contract() {
			return (RobustConfigurationContractAttribute) Attribute.GetCustomAttribute(_type, typeof(RobustConfigurationContractAttribute))
				?? new RobustConfigurationContractAttribute();
		}

		public void Serialize(Stream stream, object item) {
			if (stream == null) throw new ArgumentNullException("stream");
			if (item == null) throw new ArgumentNullException("item");
			var contract = Contract();
			// CloseOutput false leaves the caller's stream open after the writer is disposed.
			var settings = new XmlWriterSettings { Indent = true, CloseOutput = false };
			using (XmlWriter writer = XmlWriter.Create(stream, settings)) {
				writer.WriteStartElement(contract.Name ?? _type.Name, contract.Namespace);
				foreach (var pair in Members(_type)) {
					MemberInfo m = pair.Key;
					if (!string.IsNullOrEmpty(pair.Value.HelpText)) writer.WriteComment(" " + pair.Value.HelpText + " ");
					object value = m is FieldInfo ? ((FieldInfo) m).GetValue(item) : ((PropertyInfo) m).GetValue(item, null);
					writer.WriteStartElement(pair.Value.Name ?? m.Name, contract.Namespace);
					WriteValue(writer, value, contract.Namespace);
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// A null value writes nothing, leaving an empty element. Example: a
		/// Dictionary&lt;string,int&gt; holding a→1 becomes &lt;Item Key="a"&gt;1&lt;/Item&gt;, and
		/// a List&lt;int&gt; of 1, 2 becomes two Item elements.
		/// </summary>
		private static void WriteValue(XmlWriter writer, object value, string ns) {
			if (value == null) return;
			var dictionary = value as IDictionary;
			if (dictionary != null) {
				foreach (DictionaryEntry e in dictionary) {
					writer.WriteStartElement("Item", ns);
					writer.WriteAttributeString("Key", ToText(e.Key));
					writer.WriteString(ToText(e.Value));
					writer.WriteEndElement();
				}
				return;
			}
			var list = value as IList;
			if (list != null) {
				foreach (object e in list) writer.WriteElementString("Item", ns, ToText(e));
				return;
			}
			writer.WriteString(ToText(value));
		}

		/// <summary>
		/// Invariant culture, round-trip dates and lower-case booleans match what TryParse reads
		/// back.
		/// </summary>
		private static string ToText(object value) {
			if (value == null) return "";
			if (value is DateTime) return ((DateTime) value).ToString("o", CultureInfo.InvariantCulture);
			if (value is bool) return (bool) value ? "true" : "false";
			var formattable = value as IFormattable;
			return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
		}

		public object Deserialize(Stream stream) {
			if (stream == null) throw new ArgumentNullException("stream");
			var document = new XmlDocument();
			try {
				document.Load(stream);
			} catch (XmlException e) {
				throw new RobustConfigurationException(e.Message, e);
			}
			// Passing nonPublic true lets a private parameterless constructor run. Its values are
			// what members keep when nothing is read for them.
			object item = Activator.CreateInstance(_type, true);
			XmlElement root = document.DocumentElement;
			foreach (var pair in Members(_type)) {
				MemberInfo m = pair.Key;
				Type type = MemberType(m);
				// Elements are matched by local name only and the first match wins; the root's own
				// name is not checked.
				XmlElement element = root.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == (pair.Value.Name ?? m.Name));
				object value = null;
				// DefaultValue is parsed only when the element is absent. An element that is
				// present but fails to parse leaves found false, so the constructor's value stays.
				bool found = element != null ? TryRead(element, type, out value)
					: (pair.Value.DefaultValue != null && TryParse(pair.Value.DefaultValue, type, out value));
				if (!found) continue;
				// Fields are set directly; a property without a setter is passed over silently.
				if (m is FieldInfo) ((FieldInfo) m).SetValue(item, value);
				else if (((PropertyInfo) m).CanWrite) ((PropertyInfo) m).SetValue(item, value, null);
			}
			return item;
		}

		/// <summary>
		/// Only the exact Dictionary&lt;,&gt; and List&lt;&gt; types are read as collections. An
		/// entry that fails to parse is dropped on its own, and the collection counts as read even
		/// when it ends up empty. A repeated dictionary key keeps its last value.
		/// </summary>
		private static bool TryRead(XmlElement element, Type type, out object value) {
			value = null;
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>)) {
				Type[] args = type.GetGenericArguments();
				var dictionary = (IDictionary) Activator.CreateInstance(type);
				foreach (XmlElement e in element.ChildNodes.OfType<XmlElement>()) {
					object k, v;
					if (TryParse(e.GetAttribute("Key"), args[0], out k) && TryParse(e.InnerText, args[1], out v)) dictionary[k] = v;
				}
				value = dictionary;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				Type arg = type.GetGenericArguments()[0];
				var list = (IList) Activator.CreateInstance(type);
				foreach (XmlElement e in element.ChildNodes.OfType<XmlElement>()) {
					object v;
					if (TryParse(e.InnerText, arg, out v)) list.Add(v);
				}
				value = list;
				return true;
			}
			return TryParse(element.InnerText, type, out value);
		}

		/// <summary>
		/// String text is kept untrimmed; all other text is trimmed. Enums need a case-insensitive
		/// name match, so numeric text such as "2" is refused. Any exception, including one from
		/// null text, turns into false.
		/// </summary>
		private static bool TryParse(string text, Type type, out object value) {
			value = null;
			try {
				if (type == typeof(string)) value = text;
				else if (type.IsEnum) {
					if (!Enum.GetNames(type).Any(n => n.Equals(text.Trim(), StringComparison.OrdinalIgnoreCase))) return false;
					value = Enum.Parse(type, text.Trim(), true);
				}
				else if (type == typeof(DateTime)) value = DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
				else if (type == typeof(IPAddress)) value = IPAddress.Parse(text.Trim());
				else value = TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text.Trim());
				return true;
			} catch (Exception) {
				return false;
			}
		}
	}
}
