using System;
using System.Globalization;

namespace Alvotor.Utilities.Database.SQL
{
	/// <summary>
	/// Turns values into PostgreSQL literals for SQL text.
	/// </summary>
	public static class PostgreSQLTool
	{
		/// <summary>A quoted string literal, with each ' doubled; NULL for null.</summary>
		public static string FormatString(string value)
		{
			if (value == null) return "NULL";
			return "'" + value.Replace("'", "''") + "'";
		}

		public static string FormatInt(int value)
		{
			return value.ToString(CultureInfo.InvariantCulture);
		}

		public static string FormatLong(long value)
		{
			return value.ToString(CultureInfo.InvariantCulture);
		}

		public static string FormatBoolean(bool value)
		{
			return value ? "TRUE" : "FALSE";
		}

		/// <summary>A quoted timestamp literal; DateTime.MinValue and MaxValue fit PostgreSQL's range.</summary>
		public static string FormatDateTime(DateTime value)
		{
			return "'" + value.ToString("yyyy-MM-dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture) + "'";
		}
	}
}
