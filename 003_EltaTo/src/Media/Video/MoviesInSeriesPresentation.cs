using System;

namespace EltaTo.Media.Video
{
	/// <summary>
	/// Describes the two operating modes for displaying a Movie In Series.
	/// </summary>
	public enum MoviesInSeriesPresentation
	{
		/// <summary>
		/// Used as value in Enum by default if not set explicitly.
		/// </summary>
		Unknown=0, 
		/// <summary>
		/// Collapse all results (Default mode).
		/// </summary>
		Collapse=1,
		/// <summary>
		/// Expand all results. For every ResultImpl, create a entry for every 
		/// ResultImpl.Series value.
		/// </summary>
		Expand=2
	}
}
