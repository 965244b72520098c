/*
 * Builds an HTML fragment that describes the running application and the machine it runs on. Type1
 * reads the assembly attributes through an AssemblyTool. It then adds a table of Environment
 * values, a table of the entry assembly's references, and a table of every assembly loaded in the
 * current application domain. The two assembly lists are sorted by simple name. Everything is
 * appended to one StringBuilder and returned as a single string.
 */
using System;
using System.Text;
using System.Linq;
using System.Reflection;

namespace Alvotor.Utilities.About
{
	public static class Http
	{
		/// <summary>
		/// It will emit the information gathered about the application and the environment.
		/// </summary>
		/// <remarks>
		/// The string emitted is HTML formatted.
		/// </remarks>
		public static String Type1()

		{
			StringBuilder about = new StringBuilder();
			// Passing null makes AssemblyTool fall back to Assembly.GetEntryAssembly(). Each
			// attribute property yields an empty string unless exactly one matching attribute
			// exists.
			AssemblyTool tool = new AssemblyTool(null);

			about.Append("<b>About</b><p>");
			about.Append("<table border=\"1\">");
			about.Append("<tr><td>Title</td><td>");
			about.Append(tool.Title);
			about.Append("</td></tr>");
			about.Append("<tr><td>Product</td><td>");
			about.Append(tool.Product);
			about.Append("</td></tr>");
			about.Append("<tr><td>Version</td><td>");
			// This is the AssemblyFileVersionAttribute value, not the assembly identity version
			// shown in the reference tables below.
			about.Append(tool.Version);
			about.Append("</td></tr>");
			about.Append("<tr><td>Description</td><td>");
			about.Append(tool.Description);
			about.Append("</td></tr>");
			about.Append("<tr><td>Company</td><td>");
			about.Append(tool.Company);
			about.Append("</td></tr>");
			about.Append("<tr><td>Copyright</td><td>");
			about.Append(tool.Copyright);
			about.Append("</td></tr>");

			about.Append("</table>");

			string s = "";

			about.Append("<hr /><table border=\"1\">");
			// The heading is appended after the opening table tag, so it sits inside the table
			// element rather than above it.
			about.Append("<b>Details</b>");
			about.Append("<tr><td>System</td><td>");
			s = Environment.OSVersion.Platform.ToString();
			about.Append(s);
			about.Append("</td></tr>");
			about.Append("<tr><td>OS Version</td><td>");
			about.Append(Environment.OSVersion.Version.ToString());
			about.Append("</td></tr>");
			about.Append("<tr><td>Processors</td><td>");
			about.Append(Environment.ProcessorCount.ToString());
			about.Append("</td></tr>");
			about.Append("<tr><td>CLR Version</td><td>");
			about.Append(Environment.Version.ToString());
			about.Append("</td></tr>");
			about.Append("<tr><td>Domain</td><td>");
			about.Append(Environment.UserDomainName);
			about.Append("</td></tr>");
			about.Append("<tr><td>Machine</td><td>");
			about.Append(Environment.MachineName);
			about.Append("</td></tr>");
			about.Append("<tr><td>User</td><td>");
			s = Environment.UserName;
			// The suffix marks an interactive session; for a user named "svc" the cell reads "svc
			// (interactive)", otherwise just "svc".
			if (Environment.UserInteractive)
			{
				s += " (interactive)";
			}
			about.Append(s);
			about.Append("</td></tr>");
			about.Append("<tr><td>Cmd Line</td><td>");
			about.Append(Environment.CommandLine);
			about.Append("</td></tr>");
			about.Append("<tr><td>Current Directory</td><td>");
			about.Append(Environment.CurrentDirectory);
			about.Append("</td></tr>");
			about.Append("<tr><td>System Directory</td><td>");
			about.Append(Environment.SystemDirectory.ToString());
			about.Append("</td></tr>");
			about.Append("<tr><td>Working Set</td><td>");
			// WorkingSet is the process's mapped physical memory in bytes, printed as a raw
			// integer with no unit.
			about.Append(Environment.WorkingSet.ToString());
			about.Append("</td></tr>");

			about.Append("</table>");

			about.Append("<hr /><table border=\"1\">");
			about.Append("<b>Referenced Assemblies</b>");
			// These are the references recorded in the entry assembly's metadata, whether or not
			// they have been loaded. Each row puts the version in the first cell and the name in
			// the second.
			AssemblyName[] referenceAssemblies =
				tool.Asm.GetReferencedAssemblies().OrderBy(a => a.Name).ToArray();
			foreach (AssemblyName referenceAssembly in referenceAssemblies)
			{
				about.Append("<tr>");
				about.Append("<td>");
				about.Append(referenceAssembly.Version.ToString());
				about.Append("</td>");
				about.Append("<td>");
				about.Append(referenceAssembly.Name);
				about.Append("</td>");
				about.Append("</tr>");
			}
			about.Append("</table>");

			about.Append("<hr /><table border=\"1\">");
			about.Append("<b>All User Assemblies</b>");
			//Get all the assemblies in the current application domain
			System.Reflection.Assembly[] assemblies =
				AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a.GetName().Name).ToArray();
			// Unlike the references table, this lists only assemblies already loaded into the
			// AppDomain, including framework assemblies and this library itself.
			foreach (System.Reflection.Assembly assembly in assemblies)
			{
				about.Append("<tr>");
				AssemblyName assemblyInfo = assembly.GetName();
				about.Append("<td>");
				about.Append(assemblyInfo.Version.ToString());
				about.Append("</td>");
				about.Append("<td>");
				about.Append(assemblyInfo.Name);
				about.Append("</td>");
				about.Append("</tr>");
			}
			about.Append("</table>");

			return about.ToString();
		}
	}
}
