using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	/// <summary>
	/// Challenge variant of MISSION_ETA. It sends CREW_ID plus the challengeInstanceId to log
	/// against.
	/// </summary>
	public class LogChallengeEventRequest_MISSION_ETA : GSTypedRequest<LogChallengeEventRequest_MISSION_ETA, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_MISSION_ETA() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "MISSION_ETA");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		/// <summary>
		/// Names the challenge this event is recorded under.
		/// </summary>
		public LogChallengeEventRequest_MISSION_ETA SetChallengeInstanceId(string challengeInstanceId)
		{
      request.AddString("challengeInstanceId", challengeInstanceId);
      return this;
		}
		
		public LogChallengeEventRequest_MISSION_ETA Set_CREW_ID( string value )
		{
			request.AddString("CREW_ID", value);
			return this;
		}
	}
}
