/*
 * Pairs a disc id with a genre id and an integer Rank as a DataContract record on BaseRecordCE. It
 * is built either empty or from all three values through the property setters.
 */
namespace EltaTo.IWS.VideoMetadata.Database.Data
{
	using EltaTo.IWS.Common.Database.Data.Base;
	using System.Runtime.Serialization;
	using System.Runtime.Serialization.Json;
	using System.Text;

	[DataContract( Name = "GenreInL1DiscRecord", Namespace = "http://www.media-catalog.example/draderex/2012" )]
	public class GenreInL1DiscRecord
		: BaseRecordCE
	{
		// Attributes
		[DataMember]
		public long										DiscId
		{
			get { return _discId; }
			set { _discId = value; }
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

		public GenreInL1DiscRecord()
		{
		}

		public GenreInL1DiscRecord( long discId, long genreId, int rank )
		{
			DiscId = discId;
			GenreId = genreId;
			Rank = rank;
		}

		public override string	ToString()
		{
			StringBuilder			text = new StringBuilder();

			text.Append( "Genre (in disc): " );
			// The text shows only Rank, so rank 2 gives "Genre (in disc): 2". Neither id is
			// included, which means two links with equal rank print the same.
			text.Append( Rank );

			return ( text.ToString() );
		}

		// Fields
		private long					_discId;
		private long					_genreId;
		private int						_rank;
	}
}
