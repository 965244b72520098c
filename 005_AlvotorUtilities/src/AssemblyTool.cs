using System;
using System.Reflection;

namespace Alvotor.Utilities
{
	/// <summary>
	/// Retrieve the Assembly info for the application.
	/// </summary>
	public class AssemblyTool
	{
		readonly Assembly _asm = null;

		public Assembly Asm
		{
			get { return _asm; }
		}

		/// <summary>
		/// Get the Title of the Assembly for the application.
		/// </summary>
		public String Title
		{
			get
			{
				object[] attributes =
					_asm.GetCustomAttributes(typeof (AssemblyTitleAttribute), false);
				if (attributes.Length == 1)
				{
					return ((AssemblyTitleAttribute) attributes[0]).Title;
				}
				else
				{
					return "";
				}
			}
		}

		/// <summary>
		/// Get the Description of the Assembly for the application.
		/// </summary>
		public String Description
		{
			get
			{
				object[] attributes =
					_asm.GetCustomAttributes(typeof (AssemblyDescriptionAttribute), false);
				if (attributes.Length == 1)
				{
					return ((AssemblyDescriptionAttribute) attributes[0]).Description;
				}
				else
				{
					return "";
				}
			}
		}

		/// <summary>
		/// Get the Company Name of the Assembly for the application.
		/// </summary>
		public String Company
		{
			get
			{
				object[] attributes =
					_asm.GetCustomAttributes(typeof (AssemblyCompanyAttribute), false);
				if (attributes.Length == 1)
				{
					return ((AssemblyCompanyAttribute) attributes[0]).Company;
				}
				else
				{
					return "";
				}
			}
		}

		/// <summary>
		/// Get the Product Name of the Assembly for the application.
		/// </summary>
		public String Product
		{
			get
			{
				object[] attributes =
					_asm.GetCustomAttributes(typeof (AssemblyProductAttribute), false);
				if (attributes.Length == 1)
				{
					return ((AssemblyProductAttribute) attributes[0]).Product;
				}
				else
				{
					return "";
				}
			}
		}

		/// <summary>
		/// Get the Copyright attribute of the Assembly for the application.
		/// </summary>
		public String Copyright
		{
			get
			{
				object[] attributes =
					_asm.GetCustomAttributes(typeof (AssemblyCopyrightAttribute), false);
				if (attributes.Length == 1)
				{
					return ((AssemblyCopyrightAttribute) attributes[0]).Copyright;
				}
				else
				{
					return "";
				}
			}
		}

		/// <summary>
		/// Get the File Version attribute of the Assembly for the application.
		/// </summary>
		public String Version
		{
			get
			{
				object[] attributes =
					_asm.GetCustomAttributes(typeof (AssemblyFileVersionAttribute), false);
				if (attributes.Length == 1)
				{
					return ((AssemblyFileVersionAttribute) attributes[0]).Version;
				}
				else
				{
					return "";
				}
			}
		}

		/// <summary>
		/// Retrieve the Assembly info for the application.
		/// </summary>
		public AssemblyTool(Assembly assembly)
		{
			if (assembly != null)
			{
				_asm = assembly;
			}
			else
			{
				_asm = Assembly.GetEntryAssembly();
			}
		}

		/// <summary>
		/// Displays the custom attributes of a .NET reflectable entity:
		/// type, method, field, property, event, etc.
		/// </summary>
		/// <param name="indent">the level of indention for display purposes</param>
		/// <param name="mi">the reflectable that may have attributes</param>
		public static void DisplayAttributes(int indent, MemberInfo mi)
		{
			object[] attribs = mi.GetCustomAttributes(false);
			if (attribs.Length == 0)
			{
				return;
			}
			Display(indent + 1, "Attributes:");
			foreach (object attrib in attribs)
			{
				Display(indent + 2, "{0}", attrib.ToString());
			}
		}

		/// <summary>
		/// Writes indented, formatted text to the console.
		/// </summary>
		/// <param name="indent">the level of indention for display purposes</param>
		/// <param name="format">the format string</param>
		/// <param name="param">parameters to the format string</param>
		/// <remarks>
		/// A new line is appended to the formated information.
		/// </remarks>
		public static void Display(int indent, string format, params object[] param)
		{
			Console.Write(new string(' ', indent*2));
			Console.WriteLine(format, param);
		}
	}
}
