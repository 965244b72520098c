/*
 * Reads and writes typed values on XmlElement nodes, either as attributes or as new child elements
 * whose inner text holds the value. The extension class is split into one partial block per value
 * type. Every block follows one pattern. Writers check the element and name, turn the value into
 * text and store it, and may add an unqualified userhelp note to a new child. Readers find the
 * attribute or the first matching child and convert its text back, falling back to a
 * caller-supplied default when the node is missing or the text will not convert. Each operation
 * has a plain-name form and a localName plus namespaceURI form, and child readers also have an
 * overload that hands back the child found. Child writers always append and never replace, so
 * writing one name twice leaves two children, and the readers only ever see the first.
 */
using System;
using System.Xml;

namespace Alvotor.Utilities.Extensions {
	public static partial class XmlDOMExtensions {
		/// <summary>
		/// Creates an element with the given name through the parent's owner document and appends
		/// it as the last child, returning the new node so the caller can fill it in. No argument
		/// checks are made, so a null element fails on the OwnerDocument access.
		/// </summary>
		public static XmlElement NewChildElement(this XmlElement element, string name) {
			var childElement = element.OwnerDocument.CreateElement(name);
			// AppendChild places the node after any existing children, so repeated calls build
			// siblings in call order.
			_ = element.AppendChild(childElement);
			return childElement;
		}
		/// <summary>
		/// Same as the name-only overload, except the element is created in namespaceURI. A prefix
		/// inside qualifiedName becomes the new element's prefix.
		/// </summary>
		public static XmlElement NewChildElement(this XmlElement element, string qualifiedName, string namespaceURI) {
			var childElement = element.OwnerDocument.CreateElement(qualifiedName, namespaceURI);
			_ = element.AppendChild(childElement);
			return childElement;
		}
		/// <summary>
		/// Takes prefix, local name and namespace as separate arguments instead of one qualified
		/// name, mirroring the three-argument CreateElement.
		/// </summary>
		public static XmlElement NewChildElement(this XmlElement element, string prefix, string localName, string namespaceURI) {
			var childElement = element.OwnerDocument.CreateElement(prefix, localName, namespaceURI);
			_ = element.AppendChild(childElement);
			return childElement;
		}
	}

	public static partial class XmlDOMExtensions {
		/// <summary>
		/// Writes the Guid in its default ToString form, 32 hex digits in hyphen-separated groups,
		/// and replaces any existing attribute of that name. The argument checks run before the
		/// element is touched, so a rejected call leaves it unchanged.
		/// </summary>
		public static void SetAttribute_AsGuid(this XmlElement element, string name, Guid value) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			// IsNullOrEmpty is used, so an empty name is also reported as ArgumentNullException,
			// not ArgumentException.
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			element.SetAttribute(name, value.ToString());
		}
		/// <summary>
		/// Both localName and namespaceURI must be non-empty, so this overload cannot write an
		/// attribute with no namespace. The return value is the attribute value string handed back
		/// by XmlElement.SetAttribute.
		/// </summary>
		public static string SetAttribute_AsGuid(this XmlElement element, string localName, string namespaceURI, Guid value) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			return element.SetAttribute(localName, namespaceURI, value.ToString());
		}

		/// <summary>
		/// Unlike the other attribute readers, this one takes no default. A missing attribute comes
		/// back from GetAttribute as an empty string, and the Guid constructor throws
		/// FormatException for that and for any other text it cannot read. Callers must therefore
		/// know the attribute exists.
		/// </summary>
		public static Guid GetAttribute_AsGuid(this XmlElement element, string name) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			return new Guid(element.GetAttribute(name));
		}
		/// <summary>
		/// Namespace-qualified twin of the reader above. A missing or malformed value throws in the
		/// same way.
		/// </summary>
		public static Guid GetAttribute_AsGuid(this XmlElement element, string localName, string namespaceURI) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			return new Guid(element.GetAttribute(localName, namespaceURI));
		}

		/// <summary>
		/// Appends a new child element whose inner text is the Guid text. When userhelp has visible
		/// content, it is stored as a userhelp attribute on that child, so someone reading the
		/// settings file sees a note beside the value. The child is returned so the caller can add
		/// more to it.
		/// </summary>
		public static XmlElement SetChildElement_AsGuid(this XmlElement element, string name, Guid value, string userhelp = null) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			// The child must be created through the parent's owner document, because AppendChild
			// rejects nodes that belong to another document.
			var tmpElement = element.OwnerDocument.CreateElement(name);
			_ = element.AppendChild(tmpElement);
			// Setting InnerText replaces the child's content with a single text node, and the DOM
			// escapes it when the document is saved.
			tmpElement.InnerText = value.ToString();
			// Null, empty and whitespace-only notes are all skipped, so no blank userhelp
			// attribute is ever written.
			if (!string.IsNullOrWhiteSpace(userhelp)) {
				tmpElement.SetAttribute("userhelp", userhelp);
			}

			return tmpElement;
		}
		/// <summary>
		/// The child element goes into namespaceURI, while the userhelp attribute on it stays
		/// unqualified, with no namespace.
		/// </summary>
		public static XmlElement SetChildElement_AsGuid(this XmlElement element, string localName, string namespaceURI, Guid value, string userhelp = null) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			var tmpElement = element.OwnerDocument.CreateElement(localName, namespaceURI);
			_ = element.AppendChild(tmpElement);
			tmpElement.InnerText = value.ToString();
			if (!string.IsNullOrWhiteSpace(userhelp)) {
				tmpElement.SetAttribute("userhelp", userhelp);
			}

			return tmpElement;
		}

		/// <summary>
		/// The XmlNode indexer returns the first child element whose qualified name equals name, or
		/// null. A missing child gives defaultValue. A child whose text is not a Guid makes the
		/// constructor throw FormatException instead of falling back.
		/// </summary>
		public static Guid GetChildElement_AsGuid(this XmlElement element, string name, Guid defaultValue) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			XmlElement child = element[name];
			return (child == null ? defaultValue : new Guid(child.InnerText));
		}
		/// <summary>
		/// Same lookup, but it also hands back the child found, or null when there is none. The
		/// caller can then tell a stored value from the default, or read other attributes such as
		/// userhelp.
		/// </summary>
		public static Guid GetChildElement_AsGuid(this XmlElement element, string name, Guid defaultValue, out XmlElement child) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			child = element[name];
			return (child == null ? defaultValue : new Guid(child.InnerText));
		}
		/// <summary>
		/// The two-argument indexer matches the first child with this local name in namespaceURI,
		/// whatever prefix the document uses for it. Malformed text still throws rather than
		/// returning the default.
		/// </summary>
		public static Guid GetChildElement_AsGuid(this XmlElement element, string localName, string namespaceURI, Guid defaultValue) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			XmlElement child = element[localName, namespaceURI];
			return (child == null ? defaultValue : new Guid(child.InnerText));
		}
		/// <summary>
		/// Namespaced lookup that also returns the child through the out parameter. The out value
		/// is assigned before the Guid conversion, but a FormatException from that conversion means
		/// the caller never sees it.
		/// </summary>
		public static Guid GetChildElement_AsGuid(this XmlElement element, string localName, string namespaceURI, Guid defaultValue, out XmlElement child) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			child = element[localName, namespaceURI];
			return (child == null ? defaultValue : new Guid(child.InnerText));
		}
	}

	public static partial class XmlDOMExtensions {
		/// <summary>
		/// Writes the literal lowercase words true and false, not bool.ToString, which would give
		/// True and False. The readers accept either case, so both spellings read back correctly.
		/// </summary>
		public static void SetAttribute_AsBool(this XmlElement element, string name, bool value) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			if (value) {
				element.SetAttribute(name, "true");
			} else {
				element.SetAttribute(name, "false");
			}
		}
		/// <summary>
		/// Namespace form. It returns the stored value string, true or false, as given back by
		/// XmlElement.SetAttribute.
		/// </summary>
		public static string SetAttribute_AsBool(this XmlElement element, string localName, string namespaceURI, bool value) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			if (value) {
				return element.SetAttribute(localName, namespaceURI, "true");
			}
			return element.SetAttribute(localName, namespaceURI, "false");
		}

		/// <summary>
		/// Maps the attribute text ignoring case: True, TRUE and true all give true, and the same
		/// holds for false. Anything else gives defaultValue, including a missing attribute (empty
		/// string), 1, yes, or true with surrounding spaces, because the comparison is ordinal and
		/// does not trim.
		/// </summary>
		public static bool GetAttribute_AsBool(this XmlElement element, string name, bool defaultValue) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			var value = element.GetAttribute(name);
			if (value.Equals("true", StringComparison.OrdinalIgnoreCase)) {
				return true;
			}
			if (value.Equals("false", StringComparison.OrdinalIgnoreCase)) {
				return false;
			}
			return defaultValue;
		}
		/// <summary>
		/// Same mapping for a namespaced attribute. GetAttribute returns empty text when the
		/// attribute is absent, and that ends at defaultValue.
		/// </summary>
		public static bool GetAttribute_AsBool(this XmlElement element, string localName, string namespaceURI, bool defaultValue) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			var value = element.GetAttribute(localName, namespaceURI);
			if (value.Equals("true", StringComparison.OrdinalIgnoreCase)) {
				return true;
			}
			if (value.Equals("false", StringComparison.OrdinalIgnoreCase)) {
				return false;
			}
			return defaultValue;
		}

		/// <summary>
		/// Appends a child whose text is true or false, plus an optional userhelp note. Calling
		/// this twice with one name leaves two children, and the readers only see the first.
		/// </summary>
		public static XmlElement SetChildElement_AsBool(this XmlElement element, string name, bool value, string userhelp = null) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			var tmpElement = element.OwnerDocument.CreateElement(name);
			_ = element.AppendChild(tmpElement);
			if (value) {
				tmpElement.InnerText = "true";
			} else {
				tmpElement.InnerText = "false";
			}

			if (!string.IsNullOrWhiteSpace(userhelp)) {
				tmpElement.SetAttribute("userhelp", userhelp);
			}

			return tmpElement;
		}
		/// <summary>
		/// Namespaced child writer with the same lowercase text and the same unqualified userhelp
		/// attribute.
		/// </summary>
		public static XmlElement SetChildElement_AsBool(this XmlElement element, string localName, string namespaceURI, bool value, string userhelp = null) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			var tmpElement = element.OwnerDocument.CreateElement(localName, namespaceURI);
			_ = element.AppendChild(tmpElement);
			if (value) {
				tmpElement.InnerText = "true";
			} else {
				tmpElement.InnerText = "false";
			}

			if (!string.IsNullOrWhiteSpace(userhelp)) {
				tmpElement.SetAttribute("userhelp", userhelp);
			}

			return tmpElement;
		}

		/// <summary>
		/// Three outcomes. No child gives defaultValue. A child whose text equals true or false in
		/// any letter case gives that value. Any other text also gives defaultValue. InnerText
		/// joins all text under the child, so text inside nested elements counts toward the
		/// comparison.
		/// </summary>
		public static bool GetChildElement_AsBool(this XmlElement element, string name, bool defaultValue) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			var child = element[name];
			if (child == null) {
				return defaultValue;
			}
			var value = child.InnerText;
			if (value.Equals("true", StringComparison.OrdinalIgnoreCase)) {
				return true;
			}
			if (value.Equals("false", StringComparison.OrdinalIgnoreCase)) {
				return false;
			}
			return defaultValue;
		}
		/// <summary>
		/// Same three outcomes. The out parameter also reports whether the child existed, which
		/// separates an unreadable value from a missing one.
		/// </summary>
		public static bool GetChildElement_AsBool(this XmlElement element, string name, bool defaultValue, out XmlElement child) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			child = element[name];
			if (child == null) {
				return defaultValue;
			}
			var value = child.InnerText;
			if (value.Equals("true", StringComparison.OrdinalIgnoreCase)) {
				return true;
			}
			if (value.Equals("false", StringComparison.OrdinalIgnoreCase)) {
				return false;
			}
			return defaultValue;
		}
		/// <summary>
		/// Namespaced form of the child reader. Only the first child matching both local name and
		/// namespace is examined.
		/// </summary>
		public static bool GetChildElement_AsBool(this XmlElement element, string localName, string namespaceURI, bool defaultValue) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			var child = element[localName, namespaceURI];
			if (child == null) {
				return defaultValue;
			}
			var value = child.InnerText;
			if (value.Equals("true", StringComparison.OrdinalIgnoreCase)) {
				return true;
			}
			if (value.Equals("false", StringComparison.OrdinalIgnoreCase)) {
				return false;
			}
			return defaultValue;
		}
		/// <summary>
		/// Namespaced child reader that also returns the matched child, or null when none exists.
		/// </summary>
		public static bool GetChildElement_AsBool(this XmlElement element, string localName, string namespaceURI, bool defaultValue, out XmlElement child) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			child = element[localName, namespaceURI];
			if (child == null) {
				return defaultValue;
			}
			var value = child.InnerText;
			if (value.Equals("true", StringComparison.OrdinalIgnoreCase)) {
				return true;
			}
			if (value.Equals("false", StringComparison.OrdinalIgnoreCase)) {
				return false;
			}
			return defaultValue;
		}
	}

	public static partial class XmlDOMExtensions {
		/// <summary>
		/// Uses int.ToString under the current culture, and int.Parse in the readers uses the same
		/// culture, so stored text reads back as long as the culture settings match.
		/// </summary>
		public static void SetAttribute_AsInt(this XmlElement element, string name, int value) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			element.SetAttribute(name, value.ToString());
		}
		/// <summary>
		/// Namespace form. It returns the attribute value string that SetAttribute gives back.
		/// </summary>
		public static string SetAttribute_AsInt(this XmlElement element, string localName, string namespaceURI, int value) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			return element.SetAttribute(localName, namespaceURI, value.ToString());
		}

		/// <summary>
		/// The attribute as an int; 0 when it is missing or not a number.
		/// </summary>
		public static int GetAttribute_AsInt(this XmlElement element, string name) {
			return GetAttribute_AsInt(element, name, 0);
		}
		/// <summary>
		/// int.Parse throws on empty text from a missing attribute, on non-numeric text, and on
		/// values outside the int range. The catch turns every such exception into defaultValue.
		/// For example, 2147483648 overflows and 12abc is not a number, so both yield the default.
		/// </summary>
		public static int GetAttribute_AsInt(this XmlElement element, string name, int defaultValue) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			try {
				int value = int.Parse(element.GetAttribute(name));
				return value;
			} catch {
				return defaultValue;
			}
		}
		/// <summary>
		/// Namespaced attribute reader with the same catch-all fallback to defaultValue.
		/// </summary>
		public static int GetAttribute_AsInt(this XmlElement element, string localName, string namespaceURI, int defaultValue) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			try {
				int value = int.Parse(element.GetAttribute(localName, namespaceURI));
				return value;
			} catch {
				return defaultValue;
			}
		}

		/// <summary>
		/// Stores the number as the child's text. A later reader sees the first child of this name,
		/// so existing values should be removed before writing a new one.
		/// </summary>
		public static XmlElement SetChildElement_AsInt(this XmlElement element, string name, int value, string userhelp = null) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			var tmpElement = element.OwnerDocument.CreateElement(name);
			_ = element.AppendChild(tmpElement);
			tmpElement.InnerText = value.ToString();
			if (!string.IsNullOrWhiteSpace(userhelp)) {
				tmpElement.SetAttribute("userhelp", userhelp);
			}

			return tmpElement;
		}
		/// <summary>
		/// Namespaced int child writer. The userhelp note, when given, is an unqualified attribute
		/// on the new child.
		/// </summary>
		public static XmlElement SetChildElement_AsInt(this XmlElement element, string localName, string namespaceURI, int value, string userhelp = null) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			var tmpElement = element.OwnerDocument.CreateElement(localName, namespaceURI);
			_ = element.AppendChild(tmpElement);
			tmpElement.InnerText = value.ToString();
			if (!string.IsNullOrWhiteSpace(userhelp)) {
				tmpElement.SetAttribute("userhelp", userhelp);
			}

			return tmpElement;
		}

		/// <summary>
		/// int.TryParse gives the same results as the attribute reader's catch. A missing child,
		/// bad text or out-of-range text all give defaultValue. The default integer style allows
		/// leading and trailing whitespace, so a number on its own indented line still parses.
		/// </summary>
		public static int GetChildElement_AsInt(this XmlElement element, string name, int defaultValue) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			var child = element[name];
			return (child == null ? defaultValue : int.TryParse(child.InnerText, out var result) ? result : defaultValue);
		}
		/// <summary>
		/// Same as above, and also hands back the matched child, or null.
		/// </summary>
		public static int GetChildElement_AsInt(this XmlElement element, string name, int defaultValue, out XmlElement child) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			child = element[name];
			return (child == null ? defaultValue : int.TryParse(child.InnerText, out var result) ? result : defaultValue);
		}
		/// <summary>
		/// Namespace-qualified int reader. It matches local name and namespace, and returns
		/// defaultValue for a missing child or text TryParse rejects.
		/// </summary>
		public static int GetChildElement_As(this XmlElement element, string localName, string namespaceURI, int defaultValue) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			var child = element[localName, namespaceURI];
			return (child == null ? defaultValue : int.TryParse(child.InnerText, out var result) ? result : defaultValue);
		}
		/// <summary>
		/// Namespace-qualified int reader that also returns the matched child through the out
		/// parameter.
		/// </summary>
		public static int GetChildElement_As(this XmlElement element, string localName, string namespaceURI, int defaultValue, out XmlElement child) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			child = element[localName, namespaceURI];
			return (child == null ? defaultValue : int.TryParse(child.InnerText, out var result) ? result : defaultValue);
		}
	}

	public static partial class XmlDOMExtensions {
		/// <summary>
		/// 64-bit variant of the int writer, so values above the int range, such as 5000000000, are
		/// stored as they are.
		/// </summary>
		public static void SetAttribute_AsLong(this XmlElement element, string name, long value) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			element.SetAttribute(name, value.ToString());
		}
		/// <summary>
		/// Namespace form of the long writer, returning the stored attribute text.
		/// </summary>
		public static string SetAttribute_AsLong(this XmlElement element, string localName, string namespaceURI, long value) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			return element.SetAttribute(localName, namespaceURI, value.ToString());
		}

		/// <summary>
		/// Same catch-all fallback as the int reader, with the range widened to long.
		/// 9223372036854775808 still overflows and yields defaultValue.
		/// </summary>
		public static long GetAttribute_AsLong(this XmlElement element, string name, long defaultValue) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			try {
				long value = long.Parse(element.GetAttribute(name));
				return value;
			} catch {
				return defaultValue;
			}
		}
		/// <summary>
		/// Namespaced long attribute reader. Empty, malformed or out-of-range text gives
		/// defaultValue.
		/// </summary>
		public static long GetAttribute_AsLong(this XmlElement element, string localName, string namespaceURI, long defaultValue) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			try {
				long value = long.Parse(element.GetAttribute(localName, namespaceURI));
				return value;
			} catch {
				return defaultValue;
			}
		}

		/// <summary>
		/// Appends a child holding the long value as text, with an optional userhelp note.
		/// </summary>
		public static XmlElement SetChildElement_AsLong(this XmlElement element, string name, long value, string userhelp = null) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			var tmpElement = element.OwnerDocument.CreateElement(name);
			_ = element.AppendChild(tmpElement);
			tmpElement.InnerText = value.ToString();
			if (!string.IsNullOrWhiteSpace(userhelp)) {
				tmpElement.SetAttribute("userhelp", userhelp);
			}

			return tmpElement;
		}
		/// <summary>
		/// Namespaced long child writer.
		/// </summary>
		public static XmlElement SetChildElement_AsLong(this XmlElement element, string localName, string namespaceURI, long value, string userhelp = null) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			var tmpElement = element.OwnerDocument.CreateElement(localName, namespaceURI);
			_ = element.AppendChild(tmpElement);
			tmpElement.InnerText = value.ToString();
			if (!string.IsNullOrWhiteSpace(userhelp)) {
				tmpElement.SetAttribute("userhelp", userhelp);
			}

			return tmpElement;
		}

		/// <summary>
		/// long.TryParse decides the result. A missing child or text it rejects gives defaultValue.
		/// </summary>
		public static long GetChildElement_AsLong(this XmlElement element, string name, long defaultValue) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			var child = element[name];
			return (child == null ? defaultValue : long.TryParse(child.InnerText, out var result) ? result : defaultValue);
		}
		/// <summary>
		/// Long child reader that also returns the child found, or null.
		/// </summary>
		public static long GetChildElement_AsLong(this XmlElement element, string name, long defaultValue, out XmlElement child) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			child = element[name];
			return (child == null ? defaultValue : long.TryParse(child.InnerText, out var result) ? result : defaultValue);
		}
		/// <summary>
		/// Namespaced long child reader, matching local name and namespace.
		/// </summary>
		public static long GetChildElement_AsLong(this XmlElement element, string localName, string namespaceURI, long defaultValue) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			var child = element[localName, namespaceURI];
			return (child == null ? defaultValue : long.TryParse(child.InnerText, out var result) ? result : defaultValue);
		}
		/// <summary>
		/// Namespaced long child reader with the matched child returned through the out parameter.
		/// </summary>
		public static long GetChildElement_AsLong(this XmlElement element, string localName, string namespaceURI, long defaultValue, out XmlElement child) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			child = element[localName, namespaceURI];
			return (child == null ? defaultValue : long.TryParse(child.InnerText, out var result) ? result : defaultValue);
		}
	}

	public static partial class XmlDOMExtensions {
		/// <summary>
		/// Writes float.ToString under the current culture, so the decimal separator follows that
		/// culture: 1.5 appears as 1,5 under a culture that uses a comma. float.Parse in the
		/// readers uses the current culture too, so text must be read under a culture with the same
		/// separators.
		/// </summary>
		public static void SetAttribute_AsFloat(this XmlElement element, string name, float value) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			element.SetAttribute(name, value.ToString());
		}
		/// <summary>
		/// Namespace form of the float writer, returning the stored attribute text.
		/// </summary>
		public static string SetAttribute_AsFloat(this XmlElement element, string localName, string namespaceURI, float value) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			return element.SetAttribute(localName, namespaceURI, value.ToString());
		}

		/// <summary>
		/// float.Parse failures on empty, malformed or out-of-range text are all caught and give
		/// defaultValue.
		/// </summary>
		public static float GetAttribute_AsFloat(this XmlElement element, string name, float defaultValue) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			try {
				float value = float.Parse(element.GetAttribute(name));
				return value;
			} catch {
				return defaultValue;
			}
		}
		/// <summary>
		/// Namespaced float attribute reader with the same fallback.
		/// </summary>
		public static float GetAttribute_AsFloat(this XmlElement element, string localName, string namespaceURI, float defaultValue) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			try {
				float value = float.Parse(element.GetAttribute(localName, namespaceURI));
				return value;
			} catch {
				return defaultValue;
			}
		}

		/// <summary>
		/// Appends a child holding the float text, in the same culture-dependent form as the
		/// attribute writer.
		/// </summary>
		public static XmlElement SetChildElement_AsFloat(this XmlElement element, string name, float value, string userhelp = null) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			var tmpElement = element.OwnerDocument.CreateElement(name);
			_ = element.AppendChild(tmpElement);
			tmpElement.InnerText = value.ToString();
			if (!string.IsNullOrWhiteSpace(userhelp)) {
				tmpElement.SetAttribute("userhelp", userhelp);
			}

			return tmpElement;
		}
		/// <summary>
		/// Namespaced float child writer.
		/// </summary>
		public static XmlElement SetChildElement_AsFloat(this XmlElement element, string localName, string namespaceURI, float value, string userhelp = null) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			var tmpElement = element.OwnerDocument.CreateElement(localName, namespaceURI);
			_ = element.AppendChild(tmpElement);
			tmpElement.InnerText = value.ToString();
			if (!string.IsNullOrWhiteSpace(userhelp)) {
				tmpElement.SetAttribute("userhelp", userhelp);
			}

			return tmpElement;
		}

		/// <summary>
		/// float.TryParse accepts a sign, a decimal point, group separators and an exponent under
		/// the current culture. Anything it rejects, or a missing child, gives defaultValue.
		/// </summary>
		public static float GetChildElement_AsFloat(this XmlElement element, string name, float defaultValue) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			var child = element[name];
			return (child == null ? defaultValue : float.TryParse(child.InnerText, out var result) ? result : defaultValue);
		}
		/// <summary>
		/// Float child reader that also returns the child found, or null.
		/// </summary>
		public static float GetChildElement_AsFloat(this XmlElement element, string name, float defaultValue, out XmlElement child) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			child = element[name];
			return (child == null ? defaultValue : float.TryParse(child.InnerText, out var result) ? result : defaultValue);
		}
		/// <summary>
		/// Namespaced float child reader.
		/// </summary>
		public static float GetChildElement_AsFloat(this XmlElement element, string localName, string namespaceURI, float defaultValue) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			var child = element[localName, namespaceURI];
			return (child == null ? defaultValue : float.TryParse(child.InnerText, out var result) ? result : defaultValue);
		}
		/// <summary>
		/// Namespaced float child reader with the matched child returned through the out parameter.
		/// </summary>
		public static float GetChildElement_AsFloat(this XmlElement element, string localName, string namespaceURI, float defaultValue, out XmlElement child) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			child = element[localName, namespaceURI];
			return (child == null ? defaultValue : float.TryParse(child.InnerText, out var result) ? result : defaultValue);
		}
	}

	public static partial class XmlDOMExtensions {
		/// <summary>
		/// Double counterpart of the float writer. The text uses the current culture's decimal
		/// separator, so 2.25 becomes 2,25 under a comma-decimal culture.
		/// </summary>
		public static void SetAttribute_AsDouble(this XmlElement element, string name, double value) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			element.SetAttribute(name, value.ToString());
		}
		/// <summary>
		/// Namespace form of the double writer, returning the stored attribute text.
		/// </summary>
		public static string SetAttribute_AsDouble(this XmlElement element, string localName, string namespaceURI, double value) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			return element.SetAttribute(localName, namespaceURI, value.ToString());
		}

		/// <summary>
		/// double.Parse exceptions for a missing attribute, malformed text or overflow are caught
		/// and give defaultValue.
		/// </summary>
		public static double GetAttribute_AsDouble(this XmlElement element, string name, double defaultValue) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			try {
				double value = double.Parse(element.GetAttribute(name));
				return value;
			} catch {
				return defaultValue;
			}
		}
		/// <summary>
		/// Namespaced double attribute reader with the same fallback.
		/// </summary>
		public static double GetAttribute_AsDouble(this XmlElement element, string localName, string namespaceURI, double defaultValue) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			try {
				double value = double.Parse(element.GetAttribute(localName, namespaceURI));
				return value;
			} catch {
				return defaultValue;
			}
		}

		/// <summary>
		/// Appends a child holding the double text, with an optional userhelp note.
		/// </summary>
		public static XmlElement SetChildElement_AsDouble(this XmlElement element, string name, double value, string userhelp = null) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			var tmpElement = element.OwnerDocument.CreateElement(name);
			_ = element.AppendChild(tmpElement);
			tmpElement.InnerText = value.ToString();
			if (!string.IsNullOrWhiteSpace(userhelp)) {
				tmpElement.SetAttribute("userhelp", userhelp);
			}

			return tmpElement;
		}
		/// <summary>
		/// Namespaced double child writer.
		/// </summary>
		public static XmlElement SetChildElement_AsDouble(this XmlElement element, string localName, string namespaceURI, double value, string userhelp = null) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			var tmpElement = element.OwnerDocument.CreateElement(localName, namespaceURI);
			_ = element.AppendChild(tmpElement);
			tmpElement.InnerText = value.ToString();
			if (!string.IsNullOrWhiteSpace(userhelp)) {
				tmpElement.SetAttribute("userhelp", userhelp);
			}

			return tmpElement;
		}

		/// <summary>
		/// double.TryParse under the current culture decides the result. A missing child or text it
		/// rejects gives defaultValue.
		/// </summary>
		public static double GetChildElement_AsDouble(this XmlElement element, string name, double defaultValue) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			var child = element[name];
			return (child == null ? defaultValue : double.TryParse(child.InnerText, out var result) ? result : defaultValue);
		}
		/// <summary>
		/// Double child reader that also returns the child found, or null.
		/// </summary>
		public static double GetChildElement_AsDouble(this XmlElement element, string name, double defaultValue, out XmlElement child) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			child = element[name];
			return (child == null ? defaultValue : double.TryParse(child.InnerText, out var result) ? result : defaultValue);
		}
		/// <summary>
		/// Namespaced double child reader.
		/// </summary>
		public static double GetChildElement_AsDouble(this XmlElement element, string localName, string namespaceURI, double defaultValue) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			var child = element[localName, namespaceURI];
			return (child == null ? defaultValue : double.TryParse(child.InnerText, out var result) ? result : defaultValue);
		}
		/// <summary>
		/// Namespaced double child reader with the matched child returned through the out
		/// parameter.
		/// </summary>
		public static double GetChildElement_AsDouble(this XmlElement element, string localName, string namespaceURI, double defaultValue, out XmlElement child) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			child = element[localName, namespaceURI];
			return (child == null
				? defaultValue
				: double.TryParse(child.InnerText, out double result) ? result : defaultValue);
		}
	}

	public static partial class XmlDOMExtensions {
		/// <summary>
		/// Formats the DateTime with the custom pattern yyyy/MM/dd HH:mm:ss.fff, which has three
		/// fractional-second digits. Ticks finer than a millisecond and the DateTimeKind are not
		/// written. In a custom pattern the slash and colon are replaced by the current culture's
		/// date and time separators.
		/// </summary>
		public static void SetAttribute_AsDTS(this XmlElement element, string name, DateTime value) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			element.SetAttribute(name, value.ToString("yyyy/MM/dd HH:mm:ss.fff"));
		}
		/// <summary>
		/// Namespace form of the date writer. It uses the identical pattern, which the readers
		/// depend on.
		/// </summary>
		public static string SetAttribute_AsDTS(this XmlElement element, string localName, string namespaceURI, DateTime value) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			return element.SetAttribute(localName, namespaceURI, value.ToString("yyyy/MM/dd HH:mm:ss.fff"));
		}

		/// <summary>
		/// ParseExact with a null provider uses the current culture and requires the text to match
		/// the pattern exactly, so the writer's pattern and this one must stay identical. A missing
		/// attribute, any other layout or an impossible date throws and becomes defaultValue. A
		/// parsed value has DateTimeKind.Unspecified.
		/// </summary>
		public static DateTime GetAttribute_AsDTS(this XmlElement element, string name, DateTime defaultValue) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			try {
				var value = DateTime.ParseExact(element.GetAttribute(name), "yyyy/MM/dd HH:mm:ss.fff", null);
				return value;
			} catch {
				return defaultValue;
			}
		}
		/// <summary>
		/// Namespaced date attribute reader with the same exact-pattern rule and fallback.
		/// </summary>
		public static DateTime GetAttribute_AsDTS(this XmlElement element, string localName, string namespaceURI, DateTime defaultValue) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			try {
				var value = DateTime.ParseExact(element.GetAttribute(localName, namespaceURI), "yyyy/MM/dd HH:mm:ss.fff", null);
				return value;
			} catch {
				return defaultValue;
			}
		}

		/// <summary>
		/// Appends a child holding the date in the shared pattern, with an optional userhelp note.
		/// </summary>
		public static XmlElement SetChildElement_AsDTS(this XmlElement element, string name, DateTime value, string userhelp = null) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			var tmpElement = element.OwnerDocument.CreateElement(name);
			_ = element.AppendChild(tmpElement);
			tmpElement.InnerText = value.ToString("yyyy/MM/dd HH:mm:ss.fff");
			if (!string.IsNullOrWhiteSpace(userhelp)) {
				tmpElement.SetAttribute("userhelp", userhelp);
			}

			return tmpElement;
		}
		/// <summary>
		/// Namespaced date child writer, using the same pattern.
		/// </summary>
		public static XmlElement SetChildElement_AsDTS(this XmlElement element, string localName, string namespaceURI, DateTime value, string userhelp = null) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			var tmpElement = element.OwnerDocument.CreateElement(localName, namespaceURI);
			_ = element.AppendChild(tmpElement);
			tmpElement.InnerText = value.ToString("yyyy/MM/dd HH:mm:ss.fff");
			if (!string.IsNullOrWhiteSpace(userhelp)) {
				tmpElement.SetAttribute("userhelp", userhelp);
			}

			return tmpElement;
		}

		/// <summary>
		/// TryParseExact with DateTimeStyles.None allows no leading or trailing whitespace, so the
		/// child's text must be exactly what the writer produced. Otherwise, or when the child is
		/// missing, defaultValue is returned.
		/// </summary>
		public static DateTime GetChildElement_AsDTS(this XmlElement element, string name, DateTime defaultValue) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			var child = element[name];
			return (child == null ? defaultValue : DateTime.TryParseExact(child.InnerText, "yyyy/MM/dd HH:mm:ss.fff", null, System.Globalization.DateTimeStyles.None, out var result) ? result : defaultValue);
		}
		/// <summary>
		/// Date child reader that also returns the child found, or null.
		/// </summary>
		public static DateTime GetChildElement_AsDTS(this XmlElement element, string name, DateTime defaultValue, out XmlElement child) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			child = element[name];
			return (child == null ? defaultValue : DateTime.TryParseExact(child.InnerText, "yyyy/MM/dd HH:mm:ss.fff", null, System.Globalization.DateTimeStyles.None, out var result) ? result : defaultValue);
		}
		/// <summary>
		/// Namespaced date child reader with the same exact-pattern rule.
		/// </summary>
		public static DateTime GetChildElement_AsDTS(this XmlElement element, string localName, string namespaceURI, DateTime defaultValue) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			var child = element[localName, namespaceURI];
			return (child == null ? defaultValue : DateTime.TryParseExact(child.InnerText, "yyyy/MM/dd HH:mm:ss.fff", null, System.Globalization.DateTimeStyles.None, out var result) ? result : defaultValue);
		}
		/// <summary>
		/// Namespaced date child reader with the matched child returned through the out parameter.
		/// </summary>
		public static DateTime GetChildElement_AsDTS(this XmlElement element, string localName, string namespaceURI, DateTime defaultValue, out XmlElement child) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			child = element[localName, namespaceURI];
			return (child == null ? defaultValue : DateTime.TryParseExact(child.InnerText, "yyyy/MM/dd HH:mm:ss.fff", null, System.Globalization.DateTimeStyles.None, out var result) ? result : defaultValue);
		}
	}

	public static partial class XmlDOMExtensions {
		/// <summary>
		/// TimeSpan.ToString gives the constant form [-][d.]hh:mm:ss[.fffffff]. For example, 90
		/// minutes is written as 01:30:00, and 1 day, 2 hours, 3 minutes and 4 seconds as
		/// 1.02:03:04. Seven fractional digits are written when present, so the full tick count is
		/// kept.
		/// </summary>
		public static void SetAttribute_AsTimeSpan(this XmlElement element, string name, TimeSpan value) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			element.SetAttribute(name, value.ToString());
		}
		/// <summary>
		/// Namespace form of the duration writer, returning the stored attribute text.
		/// </summary>
		public static string SetAttribute_AsTimeSpan(this XmlElement element, string localName, string namespaceURI, TimeSpan value) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			return element.SetAttribute(localName, namespaceURI, value.ToString());
		}

		/// <summary>
		/// TimeSpan.Parse accepts the writer's form and also shorter ones: 5 means five days and
		/// 00:05 means five minutes. Empty text from a missing attribute, malformed text and
		/// out-of-range parts throw and become defaultValue.
		/// </summary>
		public static TimeSpan GetAttribute_AsTimeSpan(this XmlElement element, string name, TimeSpan defaultValue) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			try {
				var value = TimeSpan.Parse(element.GetAttribute(name));
				return value;
			} catch {
				return defaultValue;
			}
		}
		/// <summary>
		/// Namespaced duration attribute reader with the same fallback.
		/// </summary>
		public static TimeSpan GetAttribute_AsTimeSpan(this XmlElement element, string localName, string namespaceURI, TimeSpan defaultValue) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			try {
				var value = TimeSpan.Parse(element.GetAttribute(localName, namespaceURI));
				return value;
			} catch {
				return defaultValue;
			}
		}

		/// <summary>
		/// Appends a child holding the duration text, with an optional userhelp note.
		/// </summary>
		public static XmlElement SetChildElement_AsTimeSpan(this XmlElement element, string name, TimeSpan value, string userhelp = null) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			var tmpElement = element.OwnerDocument.CreateElement(name);
			_ = element.AppendChild(tmpElement);
			tmpElement.InnerText = value.ToString();
			if (!string.IsNullOrWhiteSpace(userhelp)) {
				tmpElement.SetAttribute("userhelp", userhelp);
			}

			return tmpElement;
		}
		/// <summary>
		/// Namespaced duration child writer.
		/// </summary>
		public static XmlElement SetChildElement_AsTimeSpan(this XmlElement element, string localName, string namespaceURI, TimeSpan value, string userhelp = null) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			var tmpElement = element.OwnerDocument.CreateElement(localName, namespaceURI);
			_ = element.AppendChild(tmpElement);
			tmpElement.InnerText = value.ToString();
			if (!string.IsNullOrWhiteSpace(userhelp)) {
				tmpElement.SetAttribute("userhelp", userhelp);
			}

			return tmpElement;
		}

		/// <summary>
		/// TryParse accepts the same inputs as Parse. A missing child or text it rejects gives
		/// defaultValue.
		/// </summary>
		public static TimeSpan GetChildElement_AsTimeSpan(this XmlElement element, string name, TimeSpan defaultValue) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			var child = element[name];
			return (child == null ? defaultValue : TimeSpan.TryParse(child.InnerText, out var result) ? result : defaultValue);
		}
		/// <summary>
		/// Duration child reader that also returns the child found, or null.
		/// </summary>
		public static TimeSpan GetChildElement_AsTimeSpan(this XmlElement element, string name, TimeSpan defaultValue, out XmlElement child) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			child = element[name];
			return (child == null ? defaultValue : TimeSpan.TryParse(child.InnerText, out var result) ? result : defaultValue);
		}
		/// <summary>
		/// Namespaced duration child reader.
		/// </summary>
		public static TimeSpan GetChildElement_AsTimeSpan(this XmlElement element, string localName, string namespaceURI, TimeSpan defaultValue) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			var child = element[localName, namespaceURI];
			return (child == null ? defaultValue : TimeSpan.TryParse(child.InnerText, out var result) ? result : defaultValue);
		}
		/// <summary>
		/// Namespaced duration child reader with the matched child returned through the out
		/// parameter.
		/// </summary>
		public static TimeSpan GetChildElement_AsTimeSpan(this XmlElement element, string localName, string namespaceURI, TimeSpan defaultValue, out XmlElement child) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			child = element[localName, namespaceURI];
			return (child == null
				? defaultValue
				: TimeSpan.TryParse(child.InnerText, out var result) ? result : defaultValue);
		}
	}

	public static partial class XmlDOMExtensions {
		/// <summary>
		/// Appends value as a new text node after any existing children, so it adds to the
		/// element's content rather than replacing it. Calling it twice leaves two adjacent text
		/// nodes. The owner document is checked before the empty-value test, so even a call that
		/// would do nothing fails on an element without one.
		/// </summary>
		public static void SetText(this XmlElement element, string value) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (element.OwnerDocument == null) {
				throw new ArgumentNullException("element.OwnerDocument");
			}
			// Null or empty value returns without changing the element, so no empty text node is
			// ever created.
			if (string.IsNullOrEmpty(value)) {
				return;
			}
			_ = element.AppendChild(element.OwnerDocument.CreateTextNode(value));
		}
		/// <summary>
		/// Returns the Data of the first child only when that child is an XmlText node. An element
		/// with no children, or whose first child is a comment, CDATA section, whitespace node or
		/// element, gives an empty string. Only the first text node is read, so text appended by a
		/// second SetText call is not included.
		/// </summary>
		public static string GetText(this XmlElement element) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			return element.FirstChild != null && element.FirstChild is XmlText child ? child.Data : "";
		}
	}

	public static partial class XmlDOMExtensions {
		/// <summary>
		/// Null or empty value is stored as an empty attribute, so the attribute always exists
		/// after this call and overwrites any earlier value.
		/// </summary>
		public static void SetAttribute_AsString(this XmlElement element, string name, string value) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			if (string.IsNullOrEmpty(value)) {
				value = string.Empty;
			}
			element.SetAttribute(name, value);
		}
		/// <summary>
		/// Namespace form. A null or empty value is stored as an empty string, and the stored value
		/// is returned.
		/// </summary>
		public static string SetAttribute_AsString(this XmlElement element, string localName, string namespaceURI, string value) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			if (string.IsNullOrEmpty(value)) {
				value = string.Empty;
			}
			return element.SetAttribute(localName, namespaceURI, value);
		}

		/// <summary>
		/// GetAttribute returns an empty string for an absent attribute rather than throwing, so
		/// defaultValue is returned only if the lookup itself throws. Through this method a caller
		/// cannot tell a missing attribute from an empty one.
		/// </summary>
		public static string GetAttribute_AsString(this XmlElement element, string name, string defaultValue) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			try {
				string value = element.GetAttribute(name);
				return value;
			} catch {
				return defaultValue;
			}
		}
		/// <summary>
		/// Namespaced string attribute reader. A missing attribute also comes back as an empty
		/// string, not as defaultValue.
		/// </summary>
		public static string GetAttribute_AsString(this XmlElement element, string localName, string namespaceURI, string defaultValue) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			try {
				string value = element.GetAttribute(localName, namespaceURI);
				return value;
			} catch {
				return defaultValue;
			}
		}

		/// <summary>
		/// Stores the string as the child's text, and the DOM escapes characters such as &lt; and
		/// &amp; on output. An empty string writes an empty child. value must not be null, because
		/// it is dereferenced by ToString.
		/// </summary>
		public static XmlElement SetChildElement_AsString(this XmlElement element, string name, string value, string userhelp = null) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			var tmpElement = element.OwnerDocument.CreateElement(name);
			_ = element.AppendChild(tmpElement);
			tmpElement.InnerText = value.ToString();
			if (!string.IsNullOrWhiteSpace(userhelp)) {
				tmpElement.SetAttribute("userhelp", userhelp);
			}

			return tmpElement;
		}
		/// <summary>
		/// Namespaced string child writer with the same non-null requirement on value.
		/// </summary>
		public static XmlElement SetChildElement_AsString(this XmlElement element, string localName, string namespaceURI, string value, string userhelp = null) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			var tmpElement = element.OwnerDocument.CreateElement(localName, namespaceURI);
			_ = element.AppendChild(tmpElement);
			tmpElement.InnerText = value.ToString();
			if (!string.IsNullOrWhiteSpace(userhelp)) {
				tmpElement.SetAttribute("userhelp", userhelp);
			}

			return tmpElement;
		}

		/// <summary>
		/// Returns the child's InnerText, which is an empty string for an empty child, so
		/// defaultValue applies only when the child is missing. Text inside nested elements is
		/// joined into the result.
		/// </summary>
		public static string GetChildElement_AsString(this XmlElement element, string name, string defaultValue) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			var child = element[name];
			return child == null ? defaultValue : child.InnerText;
		}
		/// <summary>
		/// String child reader that also returns the child found, or null.
		/// </summary>
		public static string GetChildElement_AsString(this XmlElement element, string name, string defaultValue, out XmlElement child) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			child = element[name];
			return child == null ? defaultValue : child.InnerText;
		}
		/// <summary>
		/// Namespaced string child reader, returning the first match's InnerText or defaultValue.
		/// </summary>
		public static string GetChildElement_AsString(this XmlElement element, string localName, string namespaceURI, string defaultValue) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			var child = element[localName, namespaceURI];
			return child == null ? defaultValue : child.InnerText;
		}
		/// <summary>
		/// Namespaced string child reader with the matched child returned through the out
		/// parameter.
		/// </summary>
		public static string GetChildElement_AsString(this XmlElement element, string localName, string namespaceURI, string defaultValue, out XmlElement child) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			child = element[localName, namespaceURI];
			return child == null ? defaultValue : child.InnerText;
		}
	}

	public static partial class XmlDOMExtensions {
		/// <summary>
		/// Text conversion is handed to Logging.LogLevelHelper.ToString. The stored form is
		/// whatever that helper produces, and the readers rely on LogLevelHelper.Parse to accept
		/// it.
		/// </summary>
		public static void SetAttribute_AsLogLevel(this XmlElement element, string name, Logging.LogLevel value) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			element.SetAttribute(name, Logging.LogLevelHelper.ToString(value));
		}
		/// <summary>
		/// Namespace form of the log-level writer, returning the stored attribute text.
		/// </summary>
		public static string SetAttribute_AsLogLevel(this XmlElement element, string localName, string namespaceURI, Logging.LogLevel value) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			return element.SetAttribute(localName, namespaceURI, Logging.LogLevelHelper.ToString(value));
		}

		/// <summary>
		/// When omitted, defaultValue is LogLevel.Critical. It is passed to LogLevelHelper.Parse as
		/// that helper's fallback. A missing attribute reaches the helper as an empty string, so
		/// the helper alone decides the result, and nothing it throws is caught here.
		/// </summary>
		public static Logging.LogLevel GetAttribute_AsLogLevel(this XmlElement element, string name, Logging.LogLevel defaultValue = Logging.LogLevel.Critical) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			return Logging.LogLevelHelper.Parse(element.GetAttribute(name), defaultValue);
		}
		/// <summary>
		/// Namespaced log-level attribute reader with the same delegation and the same Critical
		/// default.
		/// </summary>
		public static Logging.LogLevel GetAttribute_AsLogLevel(this XmlElement element, string localName, string namespaceURI, Logging.LogLevel defaultValue = Logging.LogLevel.Critical) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			return Logging.LogLevelHelper.Parse(element.GetAttribute(localName, namespaceURI), defaultValue);
		}

		/// <summary>
		/// Appends a child holding the helper's text for the level, with an optional userhelp note.
		/// </summary>
		public static XmlElement SetChildElement_AsLogLevel(this XmlElement element, string name, Logging.LogLevel value, string userhelp = null) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			var tmpElement = element.OwnerDocument.CreateElement(name);
			_ = element.AppendChild(tmpElement);
			tmpElement.InnerText = Logging.LogLevelHelper.ToString(value);
			if (!string.IsNullOrWhiteSpace(userhelp)) {
				tmpElement.SetAttribute("userhelp", userhelp);
			}

			return tmpElement;
		}
		/// <summary>
		/// Namespaced log-level child writer.
		/// </summary>
		public static XmlElement SetChildElement_AsLogLevel(this XmlElement element, string localName, string namespaceURI, Logging.LogLevel value, string userhelp = null) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			var tmpElement = element.OwnerDocument.CreateElement(localName, namespaceURI);
			_ = element.AppendChild(tmpElement);
			tmpElement.InnerText = Logging.LogLevelHelper.ToString(value);
			if (!string.IsNullOrWhiteSpace(userhelp)) {
				tmpElement.SetAttribute("userhelp", userhelp);
			}

			return tmpElement;
		}

		/// <summary>
		/// A missing child returns defaultValue without calling the helper. Otherwise the child's
		/// text and the default go to LogLevelHelper.Parse. Unlike the attribute readers,
		/// defaultValue has no default value here.
		/// </summary>
		public static Logging.LogLevel GetChildElement_AsLogLevel(this XmlElement element, string name, Logging.LogLevel defaultValue) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			var child = element[name];
			return (child == null ? defaultValue : Logging.LogLevelHelper.Parse(child.InnerText, defaultValue));
		}
		/// <summary>
		/// Log-level child reader that also returns the child found, or null.
		/// </summary>
		public static Logging.LogLevel GetChildElement_AsLogLevel(this XmlElement element, string name, Logging.LogLevel defaultValue, out XmlElement child) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			child = element[name];
			return (child == null ? defaultValue : Logging.LogLevelHelper.Parse(child.InnerText, defaultValue));
		}
		/// <summary>
		/// Namespaced log-level child reader.
		/// </summary>
		public static Logging.LogLevel GetChildElement_AsLogLevel(this XmlElement element, string localName, string namespaceURI, Logging.LogLevel defaultValue) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			var child = element[localName, namespaceURI];
			return (child == null ? defaultValue : Logging.LogLevelHelper.Parse(child.InnerText, defaultValue));
		}
		/// <summary>
		/// Namespaced log-level child reader with the matched child returned through the out
		/// parameter.
		/// </summary>
		public static Logging.LogLevel GetChildElement_AsLogLevel(this XmlElement element, string localName, string namespaceURI, Logging.LogLevel defaultValue, out XmlElement child) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			child = element[localName, namespaceURI];
			return (child == null
				? defaultValue
				: Logging.LogLevelHelper.Parse(child.InnerText, defaultValue));
		}
	}

	public static partial class XmlDOMExtensions {
		/// <summary>
		/// Enum.ToString writes the member name, a comma-separated list of names for a combined
		/// Flags value, or the plain number when no name matches, and Enum.Parse in the readers
		/// accepts all three. value must not be null.
		/// </summary>
		public static void SetAttribute_AsEnum(this XmlElement element, string name, Enum value) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			element.SetAttribute(name, value.ToString());
		}
		/// <summary>
		/// Namespace form of the enum writer, returning the stored attribute text.
		/// </summary>
		public static string SetAttribute_AsEnum(this XmlElement element, string localName, string namespaceURI, Enum value) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			return element.SetAttribute(localName, namespaceURI, value.ToString());
		}

		/// <summary>
		/// T is not limited to enum types, and Enum.Parse throws when T is not one. That exception
		/// is caught and gives defaultValue, as are empty text from a missing attribute and an
		/// unknown name. Numeric text parses even when no member has that value, so 42 yields
		/// (T)42. ignoreCase defaults to true, making Red and red the same.
		/// </summary>
		public static T GetAttribute_AsEnum<T>(this XmlElement element, string name, T defaultValue, bool ignoreCase = true) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			try {
				object value = Enum.Parse(typeof(T), element.GetAttribute(name), ignoreCase);
				return (T)value;
			} catch {
				return defaultValue;
			}
		}
		/// <summary>
		/// Namespaced enum attribute reader with the same catch-all fallback and case rule.
		/// </summary>
		public static T GetAttribute_AsEnum<T>(this XmlElement element, string localName, string namespaceURI, T defaultValue, bool ignoreCase = true) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			try {
				object value = Enum.Parse(typeof(T), element.GetAttribute(localName, namespaceURI), ignoreCase);
				return (T)value;
			} catch {
				return defaultValue;
			}
		}

		/// <summary>
		/// Writes the enum's ToString text as the child's content. Any enum value boxes into the
		/// non-generic Enum parameter, while the generic readers need the type named.
		/// </summary>
		public static XmlElement SetChildElement_AsEnum(this XmlElement element, string name, Enum value, string userhelp = null) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			var tmpElement = element.OwnerDocument.CreateElement(name);
			_ = element.AppendChild(tmpElement);
			tmpElement.InnerText = value.ToString();
			if (!string.IsNullOrWhiteSpace(userhelp)) {
				tmpElement.SetAttribute("userhelp", userhelp);
			}

			return tmpElement;
		}
		/// <summary>
		/// Namespaced enum child writer.
		/// </summary>
		public static XmlElement SetChildElement_AsEnum(this XmlElement element, string localName, string namespaceURI, Enum value, string userhelp = null) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			var tmpElement = element.OwnerDocument.CreateElement(localName, namespaceURI);
			_ = element.AppendChild(tmpElement);
			tmpElement.InnerText = value.ToString();
			if (!string.IsNullOrWhiteSpace(userhelp)) {
				tmpElement.SetAttribute("userhelp", userhelp);
			}

			return tmpElement;
		}

		/// <summary>
		/// A missing child returns defaultValue before any parsing. Otherwise the same catch-all
		/// Enum.Parse fallback as the attribute reader applies to the child's InnerText.
		/// </summary>
		public static T GetChildElement_AsEnum<T>(this XmlElement element, string name, T defaultValue, bool ignoreCase = true) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			var child = element[name];
			if (child == null) {
				return defaultValue;
			}
			try {
				object value = Enum.Parse(typeof(T), child.InnerText, ignoreCase);
				return (T)value;
			} catch {
				return defaultValue;
			}
		}
		/// <summary>
		/// Sets the out child before parsing. ignoreCase comes after the out parameter because
		/// optional parameters must come last.
		/// </summary>
		public static T GetChildElement_AsEnum<T>(this XmlElement element, string name, T defaultValue, out XmlElement child, bool ignoreCase = true) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			child = element[name];
			if (child == null) {
				return defaultValue;
			}
			try {
				object value = Enum.Parse(typeof(T), child.InnerText, ignoreCase);
				return (T)value;
			} catch {
				return defaultValue;
			}
		}
		/// <summary>
		/// Namespaced enum child reader. Only the first child matching local name and namespace is
		/// parsed.
		/// </summary>
		public static T GetChildElement_AsEnum<T>(this XmlElement element, string localName, string namespaceURI, T defaultValue, bool ignoreCase = true) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			var child = element[localName, namespaceURI];
			if (child == null) {
				return defaultValue;
			}
			try {
				object value = Enum.Parse(typeof(T), child.InnerText, ignoreCase);
				return (T)value;
			} catch {
				return defaultValue;
			}
		}
		/// <summary>
		/// Namespaced enum child reader with the matched child returned through the out parameter.
		/// </summary>
		public static T GetChildElement_AsEnum<T>(this XmlElement element, string localName, string namespaceURI, T defaultValue, out XmlElement child, bool ignoreCase = true) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			if (string.IsNullOrEmpty(localName)) {
				throw new ArgumentNullException("localName");
			}
			if (string.IsNullOrEmpty(namespaceURI)) {
				throw new ArgumentNullException("namespaceURI");
			}
			child = element[localName, namespaceURI];
			if (child == null) {
				return defaultValue;
			}
			try {
				object value = Enum.Parse(typeof(T), child.InnerText, ignoreCase);
				return (T)value;
			} catch {
				return defaultValue;
			}
		}
	}

	public static partial class XmlDOMExtensions {
		/// <summary>
		/// A two-stage lookup. First, name is run as an XPath expression relative to source, which
		/// for a plain name selects the first direct child element of that name. Only when that
		/// finds no element and anyDepth is true are all descendants searched by tag name, in
		/// document order. A name that is not valid XPath, or that has a prefix but no namespace
		/// manager, makes SelectSingleNode throw.
		/// </summary>
		public static XmlElement GetChildElement(this XmlElement source, string name, bool anyDepth = false) {
			if (source == null) {
				throw new ArgumentNullException("source");
			}
			// A match that is not an element, such as an attribute selected by an @ expression,
			// falls through as if nothing was found.
			if (source.SelectSingleNode(name) is XmlElement element) {
				return element;
			}

			if (anyDepth) {
				var nodeList = source.GetElementsByTagName(name);
				// GetElementsByTagName matches descendants by qualified Name, and * matches every
				// element. The first item is the earliest in document order, and an empty list
				// gives null.
				return nodeList == null ? null : nodeList.Count <= 0 ? null : (XmlElement)nodeList[0];
			}
			return null;
		}
	}
}
