/*
 * Gives derived classes a ToString that uses reflection to list every public instance property as
 * Name=value, separated by commas inside braces. DynamicOrdering pairs an expression with a sort
 * direction.
 */
#region Imports and Namespaces

using System.Linq.Expressions;
using System.Reflection;
using System.Text;

#endregion

namespace System.Linq.Dynamic
{
    public abstract class DynamicClass
    {
        public override string ToString()
        {
            PropertyInfo[] props = this.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
            StringBuilder sb = new StringBuilder();

            sb.Append("{");
            for (int nLoop = 0; nLoop < props.Length; nLoop++)
            {
                if (nLoop > 0)
                    sb.Append(", ");

                sb.Append(props[nLoop].Name);
                sb.Append("=");
                // A null property value appends nothing, so it shows as Name= with no value.
                sb.Append(props[nLoop].GetValue(this, null));
            }
            sb.Append("}");

            return sb.ToString();
        }
    }

    class DynamicOrdering
    {
        public Expression Selector;
        public bool Ascending;
    }
}
