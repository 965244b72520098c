/*
 * Ties a BaseIDRecord identifier to a medium by its MediumId, serialized as a DataContract record.
 */
namespace EltaTo.IWS.VideoMetadata.Database.Data
{
	using EltaTo.IWS.VideoMetadata.Database.Data.Base;
	using System.Runtime.Serialization;
	using System.Runtime.Serialization.Json;
	using System.Text;

	[DataContract( Name = "MediumIDRecord", Namespace = "http://www.media-catalog.example/draderex/2012" )]
	public class MediumIDRecord
		: BaseIDRecord
	{
		[DataMember]
		public long										MediumId
		{
			get { return _mediumId; }
			set { _mediumId = value; }
		}
		
		public override string	ToString()
		{
			StringBuilder			text = new StringBuilder();

			text.Append( "MediumID: " );
			// Kind is inherited from BaseIDRecord and is the only value shown; MediumId is not
			// printed.
			text.Append( Kind );

			return ( text.ToString() );
		}

		// Fields
		private long					_mediumId;
	}
}
