/*
 * Describes a series on top of BaseRecordCEVI with five text members: Title, TitleDisplay,
 * CoverArtMD5, Description and DescriptionSource. Each setter maps null or empty to "" and trims
 * other input. Each backing field starts as "", so objects built with new never expose null.
 * ToString names the series by Title.
 */
namespace EltaTo.IWS.VideoMetadata.Database.Data
{
	using EltaTo.IWS.VideoMetadata.Database.Data.Base;
	using System.Runtime.Serialization;
	using System.Runtime.Serialization.Json;
	using System.Text;

	[DataContract( Name = "SeriesRecord", Namespace = "http://www.media-catalog.example/draderex/2012" )]
	public class SeriesRecord
		: BaseRecordCEVI
	{
		// Attributes
		[DataMember]
		public string Title
		{
			get { return _title; }
			set
			{
				if ( string.IsNullOrEmpty( value ) == true )
					_title = "";
				else
					_title = value.Trim();
			}
		}
		
		[DataMember]
		public string TitleDisplay
		{
			get { return _titleDisplay; }
			set
			{
				if ( string.IsNullOrEmpty( value ) == true )
					_titleDisplay = "";
				else
					_titleDisplay = value.Trim();
			}
		}
		
		[DataMember]
		public string CoverArtMD5
		{
			get { return _coverArtMD5; }
			// Trimming applies here too, so a value with stray spaces such as " abc " is kept as
			// "abc".
			set
			{
				if ( string.IsNullOrEmpty( value ) == true )
					_coverArtMD5 = "";
				else
					_coverArtMD5 = value.Trim();
			}
		}
		
		[DataMember]
		public string Description
		{
			get { return _description; }
			set
			{
				if ( string.IsNullOrEmpty( value ) == true )
					_description = "";
				else
					_description = value.Trim();
			}
		}
		
		[DataMember]
		public string DescriptionSource
		{
			get { return _descriptionSource; }
			set
			{
				if ( string.IsNullOrEmpty( value ) == true )
					_descriptionSource = "";
				else
					_descriptionSource = value.Trim();
			}
		}
		
		public override string	ToString()
		{
			StringBuilder			text = new StringBuilder();

			text.Append( "Series: " );
			// Uses Title, not TitleDisplay, so the stored trimmed title is what appears.
			text.Append( Title );

			return ( text.ToString() );
		}

		// Fields
		private string					_title = "";
		private string					_titleDisplay = "";
		private string					_coverArtMD5 = "";
		private string					_description = "";
		private string					_descriptionSource = "";
	}
}
