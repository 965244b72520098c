/*
 * Links a participant id to a program id with a Rank, a ParticipantKind and a SeriesRegular flag,
 * as a DataContract record on BaseRecordCE. The five-argument constructor sets every member
 * through its property. The empty constructor leaves all of them at their type defaults: 0, the
 * zero value of ParticipantKind, and false.
 */
namespace EltaTo.IWS.VideoMetadata.Database.Data
{
	using EltaTo.IWS.Common.Database.Data.Base;
	using EltaTo.Media.Generic;
	using System.Runtime.Serialization;
	using System.Runtime.Serialization.Json;
	using System.Text;

	[DataContract( Name = "ParticipantInProgramRecord", Namespace = "http://www.media-catalog.example/draderex/2012" )]
	public class ParticipantInProgramRecord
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
		public long										ParticipantId
		{
			get { return _participantId; }
			set { _participantId = value; }
		}
		
		[DataMember]
		public int										Rank
		{
			get { return _rank; }
			set { _rank = value; }
		}

		[DataMember]
		public ParticipantKind							Kind
		{
			get { return _kind; }
			set { _kind = value; }
		}
		
		[DataMember]
		public bool										SeriesRegular
		{
			get { return _seriesRegular; }
			set { _seriesRegular = value; }
		}
		
		public ParticipantInProgramRecord()
		{
		}

		public ParticipantInProgramRecord( long programId, long participantId, int rank, ParticipantKind kind, bool seriesRegular )
		{
			ProgramId = programId;
			ParticipantId = participantId;
			Rank = rank;
			Kind = kind;
			SeriesRegular = seriesRegular;
		}

		public override string	ToString()
		{
			StringBuilder			text = new StringBuilder();

			text.Append( "Participant (in program): " );
			// Only Rank is printed, so rank 3 yields "Participant (in program): 3". The kind, both
			// ids and the flag are omitted.
			text.Append( Rank );

			return ( text.ToString() );
		}

		// Fields
		private long					_programId;
		private long					_participantId;
		private int						_rank;
		private ParticipantKind			_kind;
		private bool					_seriesRegular;
	}
}
