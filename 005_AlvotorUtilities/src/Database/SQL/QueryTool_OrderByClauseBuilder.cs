/*
 * Collects column-and-direction pairs and joins them into the text of a SQL ORDER BY list. Add
 * appends entries in call order, Clear empties them, and ToString renders whatever has been added
 * so far, so the builder can be reused after Clear.
 */
#region Imports and Namespaces

using System;
using System.Collections.Generic;

#endregion

namespace Alvotor.Utilities.Database.SQL
{
    public class QueryTool_OrderByClauseBuilder
    {
        #region Instance variables

        private readonly List<Wrapper> _clauses = new List<Wrapper>();

        #endregion

        #region Methods

        public void Clear()
        {
            _clauses.Clear();
        }

        public void Add(string clause, Operator op)
        {
            // Null or empty clause text is dropped silently, so the list never holds a blank
            // entry.
            if (string.IsNullOrEmpty(clause))
            {
                return;
            }

            _clauses.Add(new Wrapper { Clause = clause, Op = op });
        }

        public override string ToString()
        {
            // With no entries the result is an empty string.
            if (_clauses.Count <= 0)
            {
                return "";
            }

            var sb = new System.Text.StringBuilder();
            sb.Append(" ");

            // Every entry but the last is written as clause, space, direction and a comma, for
            // example Name ASC, followed by the next entry. The last entry is written after the
            // loop, so no trailing comma appears.
            for (var nLoop = 0; nLoop < _clauses.Count - 1; nLoop++)
            {
                sb.Append(_clauses[nLoop].Clause);
                sb.Append(" ");
                sb.Append(_clauses[nLoop].Op.ToString());
                sb.Append(", ");
            }

            sb.Append(_clauses[_clauses.Count - 1].Clause);
            sb.Append(" ");
            sb.Append(_clauses[_clauses.Count - 1].Op.ToString());
            sb.Append(" ");

            return sb.ToString();
        }

        #endregion
        #region Classes

        private class Wrapper
        {
            public Operator Op;
            public string Clause = "";
        }

        #endregion
        #region Enums

        public enum Operator
        {
            ASC,
            DESC
        } ;

        #endregion
    }
}
