/*
 * Collects condition fragments and joins them into the text of a SQL WHERE expression. Each
 * fragment and the whole expression are wrapped in parentheses. Fragments keep their Add order,
 * and each fragment's Operator is the word that links it to the fragment before it.
 */
#region Imports and Namespaces

using System;
using System.Collections.Generic;

#endregion

namespace Alvotor.Utilities.Database.SQL
{
    public class QueryTool_WhereClauseBuilder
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
            // Null or empty fragments are skipped.
            if (string.IsNullOrEmpty(clause))
            {
                return;
            }

            _clauses.Add(new Wrapper { Clause = clause, Op = op });
        }

        public override string ToString()
        {
            // With no fragments the result is an empty string rather than empty parentheses.
            if (_clauses.Count <= 0)
            {
                return "";
            }

            var sb = new System.Text.StringBuilder();
            sb.Append(" (");

            for (var nLoop = 0; nLoop < _clauses.Count - 1; nLoop++)
            {
                sb.Append(" (");
                sb.Append(_clauses[nLoop].Clause);
                sb.Append(") ");
                // The connector comes from the next entry, so the first entry's Operator is never
                // written. Adding (a, NONE) then (b, OR) gives ( (a) OR  (b) ).
                sb.Append(_clauses[nLoop + 1].Op.ToString());
                sb.Append(" ");
            }

            sb.Append(" (");
            sb.Append(_clauses[_clauses.Count - 1].Clause);
            sb.Append(") ");
            sb.Append(") ");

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
            NONE,
            AND,
            OR
        } ;

        #endregion
    }
}
