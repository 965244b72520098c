/*
 * Compares DriveInfo objects by drive type and drive name, ignoring name case unless the
 * constructor says otherwise. GetHashCode builds the same key from both values, so drives that
 * Equals treats as equal hash alike.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Alvotor.Utilities.Comparers
{
	public class DriveInfo_EqualityComparer : IEqualityComparer<DriveInfo>
	{
		/// <summary>
		/// Defaults to true, so the parameterless constructor compares names case-insensitively.
		/// </summary>
		private bool _ignoreCase = true;

		public DriveInfo_EqualityComparer()
		{
		}

		public DriveInfo_EqualityComparer(bool ignoreCase)
		{
			_ignoreCase = ignoreCase;
		}

		#region IEqualityComparer Members

		public bool Equals(DriveInfo x, DriveInfo y)
		{
			// Two nulls are equal; exactly one null is unequal.
			if (x == null && y == null)
			{
				return true;
			}
			if (x == null)
			{
				return false;
			}
			if (y == null)
			{
				return false;
			}

			if (x.DriveType != y.DriveType)
			{
				return false;
			}
			if (_ignoreCase)
			{
				return x.Name.Equals(y.Name, System.StringComparison.OrdinalIgnoreCase);
			}

			return x.Name.Equals(y.Name, System.StringComparison.Ordinal);
		}

		public int GetHashCode(DriveInfo obj)
		{
			StringBuilder data = new StringBuilder();
			data.Append(obj.DriveType.ToString());
			data.Append(obj.Name.ToString());

			if (_ignoreCase)
			{
				// For a Fixed drive named "c:\" the key "Fixedc:\" becomes "FIXEDC:\", matching
				// "C:\".
				return data.ToString().ToUpper().GetHashCode();
			}

			return data.ToString().GetHashCode();
		}

		#endregion
	}
}
