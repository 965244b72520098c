/*
 * Links a medium id to a cut id together with the cut's AspectRatio, as a DataContract record
 * built on BaseRecordCE. The three-argument constructor fills all three through their properties.
 * The empty constructor leaves them at their type defaults for serialization or later assignment.
 */
namespace EltaTo.IWS.VideoMetadata.Database.Data
{
	using EltaTo.IWS.Common.Database.Data.Base;
	using EltaTo.Media.Generic;
	using System.Runtime.Serialization;
	using System.Runtime.Serialization.Json;
	using System.Text;

	[DataContract( Name = "CutInMediumRecord", Namespace = "http://www.media-catalog.example/draderex/2012" )]
	public class CutInMediumRecord
		: BaseRecordCE
	{
		// Attributes
		[DataMember]
		public long										MediumId
		{
			get { return _mediumId; }
			set { _mediumId = value; }
		}
		
		[DataMember]
		public long										CutId
		{
			get { return _cutId; }
			set { _cutId = value; }
		}
		
		[DataMember]
		public AspectRatio								AspectRatio
		{
			get { return _aspectRatio; }
			set { _aspectRatio = value; }
		}

		public CutInMediumRecord()
		{
		}

		public CutInMediumRecord( long mediumId, long cutId, AspectRatio aspectRatio )
		{
			MediumId = mediumId;
			CutId = cutId;
			AspectRatio = aspectRatio;
		}

		public override string	ToString()
		{
			StringBuilder			text = new StringBuilder();

			text.Append( "Cut (in medium): " );
			// Only the aspect ratio, shortened by AspectRatioHelper, appears in the text; neither
			// id is printed.
			text.Append( AspectRatioHelper.ToShortString( AspectRatio ) );

			return ( text.ToString() );
		}

		// Fields
		private long					_mediumId;
		private long					_cutId;
		private AspectRatio				_aspectRatio;
	}
}
