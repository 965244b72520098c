/*
 * Stores a genre by Name on top of BaseRecordCEVI and supplies a built-in starter set of genres.
 * StandardGenres calls the private newGenre once per name. Each call sets LastEditedBy and
 * VerifyLevel through the base-class properties, then sets Name through its trimming setter. The
 * Name setter keeps the value non-null for objects built with new, turning null or empty into ""
 * and trimming the rest.
 */
namespace EltaTo.IWS.VideoMetadata.Database.Data
{
	using EltaTo.IWS.VideoMetadata.Database.Data.Base;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.Serialization;
	using System.Runtime.Serialization.Json;
	using System.Text;

	[DataContract( Name = "GenreRecord", Namespace = "http://www.media-catalog.example/draderex/2012" )]
	public class GenreRecord
		: BaseRecordCEVI
	{
		// Attributes
		[DataMember]
		public string Name
		{
			get { return _name; }
			set
			{
				// "  Drama " is stored as "Drama". Null and "" both become "", and whitespace-only
				// input also ends as "" after Trim.
				if ( string.IsNullOrEmpty( value ) == true )
					_name = "";
				else
					_name = value.Trim();
			}
		}
		
		public override string	ToString()
		{
			StringBuilder			text = new StringBuilder();

			text.Append( "Genre: " );
			text.Append( Name );

			return ( text.ToString() );
		}

		/// <summary>
		/// Returns null instead of a record for a null or empty name. Every name StandardGenres
		/// passes is a non-empty literal, so that branch is not reached from there.
		/// </summary>
		private static GenreRecord newGenre( string name )
		{
			if ( string.IsNullOrEmpty( name ) == true )
				return ( null );

			var genre = new GenreRecord();
			genre.LastEditedBy = "System";
			// Takes the highest verify level from DBConstants, so each standard genre starts at
			// that level, marked as edited by "System".
			genre.VerifyLevel = EltaTo.IWS.Common.Database.DBConstants.MAX_VERIFY_LEVEL;
			genre.Name = name;
			return ( genre );
		}

		/// <summary>
		/// Builds a new list on each call, so callers may change it without affecting later calls.
		/// It holds 46 genres in alphabetical order, each a separate GenreRecord.
		/// </summary>
		public static List<GenreRecord> StandardGenres()
		{ 
			List<GenreRecord> genreList = new List<GenreRecord>();
			genreList.Add( newGenre( "Action" ) );
			genreList.Add( newGenre( "Adult" ) );
			genreList.Add( newGenre( "Adventure" ) );
			genreList.Add( newGenre( "Animation" ) );
			genreList.Add( newGenre( "Anime" ) );
			genreList.Add( newGenre( "Art House" ) );
			genreList.Add( newGenre( "Biographical" ) );
			genreList.Add( newGenre( "Bollywood" ) );
			genreList.Add( newGenre( "Christian" ) );
			genreList.Add( newGenre( "Classic" ) );
			genreList.Add( newGenre( "Comedy" ) );
			genreList.Add( newGenre( "Concert" ) );
			genreList.Add( newGenre( "Crime" ) );
			genreList.Add( newGenre( "Cult" ) );
			genreList.Add( newGenre( "Disaster" ) );
			genreList.Add( newGenre( "Documentary" ) );
			genreList.Add( newGenre( "Drama" ) );
			genreList.Add( newGenre( "Educational" ) );
			genreList.Add( newGenre( "Epic" ) );
			genreList.Add( newGenre( "Family" ) );
			genreList.Add( newGenre( "Fantasy" ) );
			genreList.Add( newGenre( "Fitness" ) );
			genreList.Add( newGenre( "Historical" ) );
			genreList.Add( newGenre( "History" ) );
			genreList.Add( newGenre( "Hong Kong Action" ) );
			genreList.Add( newGenre( "Horror" ) );
			genreList.Add( newGenre( "International" ) );
			genreList.Add( newGenre( "Martial Arts" ) );
			genreList.Add( newGenre( "Military" ) );
			genreList.Add( newGenre( "Music" ) );
			genreList.Add( newGenre( "Musical" ) );
			genreList.Add( newGenre( "Mystery" ) );
			genreList.Add( newGenre( "Noir" ) );
			genreList.Add( newGenre( "Religious" ) );
			genreList.Add( newGenre( "Road" ) );
			genreList.Add( newGenre( "Romance" ) );
			genreList.Add( newGenre( "Sci-Fi" ) );
			genreList.Add( newGenre( "Short" ) );
			genreList.Add( newGenre( "Sports" ) );
			genreList.Add( newGenre( "Superhero" ) );
			genreList.Add( newGenre( "Supernatural" ) );
			genreList.Add( newGenre( "Suspense" ) );
			genreList.Add( newGenre( "Thriller" ) );
			genreList.Add( newGenre( "Travel" ) );
			genreList.Add( newGenre( "War" ) );
			genreList.Add( newGenre( "Western" ) );
			return ( genreList );
		}

		// Fields
		private string						_name = "";
	}
}
