/*
 * Has the same shape as the disc-genre link but is keyed by a program id: a program id, a genre id
 * and an integer Rank, serialized as a DataContract record on BaseRecordCE.
 */
namespace EltaTo.IWS.VideoMetadata.Database.Data
{
	using EltaTo.IWS.Common.Database.Data.Base;
	using System.Runtime.Serialization;
	using System.Runtime.Serialization.Json;
	using System.Text;

	[DataContract( Name = "GenreInProgramRecord", Namespace = "http://www.media-catalog.example/draderex/2012" )]
	public class GenreInProgramRecord
		: BaseRecordCE
	{
		// Attributes
		[DataMember]
		public long										ProgramId
		{
			get { return _programId; }
			set { _programId = value; }
		}
		
		[DataMember]
		public long										GenreId
		{
			get { return _genreId; }
			set { _genreId = value; }
		}
		
		[DataMember]
		public int										Rank
		{
			get { return _rank; }
			set { _rank = value; }
		}

		public GenreInProgramRecord()
		{
		}

		/// <summary>
		/// Assigns through the properties, which store the values unchanged.
		/// </summary>
		public GenreInProgramRecord( long programId, long genreId, int rank )
		{
			ProgramId = programId;
			GenreId = genreId;
			Rank = rank;
		}

		public override string	ToString()
		{
			StringBuilder			text = new StringBuilder();

			text.Append( "Genre (in program): " );
			// Only Rank reaches the text, so rank 1 prints "Genre (in program): 1" whatever the
			// program or genre.
			text.Append( Rank );

			return ( text.ToString() );
		}

		// Fields
		private long					_programId;
		private long					_genreId;
		private int						_rank;
	}
}
