namespace EltaTo.Storage
{
	/// <summary>
	/// Indicates the different Write Strategy choices, controling behvior during demultiplexing/recording.
	/// </summary>
	public enum WriteStrategy
	{
		/// <summary>
		/// Write to Storage Location with the Most Free Percent.
		/// </summary>
		MostFreePercent = 0,
		
		/// <summary>
		/// Write to Storage Location with Most Free Absolute.
		/// </summary>
		MostFreeAbsolute = 1,
		
		/// <summary>
		/// Write to Storage Location with Least Free Percent.
		/// </summary>
		LeastFreePercent = 2,
		
		/// <summary>
		/// Write to Storage Location with Least Free Absolute.
		/// </summary>
		LeastFreeAbsolute = 3,
		
		/// <summary>
		/// Write to Storage Locations according the the library Write Priority.
		/// </summary>
		WritePriority = 4 
	}
}
