/*
 * Ties a BaseIDRecord identifier to a disc by its DiscId, serialized as a DataContract record.
 */
namespace EltaTo.IWS.VideoMetadata.Database.Data
{
	using EltaTo.IWS.VideoMetadata.Database.Data.Base;
	using System.Runtime.Serialization;
	using System.Runtime.Serialization.Json;
	using System.Text;

	[DataContract( Name = "L1DiscIDRecord", Namespace = "http://www.media-catalog.example/draderex/2012" )]
	public class L1DiscIDRecord
		: BaseIDRecord
	{
		[DataMember]
		public long										DiscId
		{
			get { return _discId; }
			set { _discId = value; }
		}
		
		public override string	ToString()
		{
			StringBuilder			text = new StringBuilder();

			text.Append( "L1DiscID: " );
			// Kind comes from BaseIDRecord, and the DiscId is left out of the text.
			text.Append( Kind );

			return ( text.ToString() );
		}

		// Fields
		private long					_discId;
	}
}
