using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	/// <summary>
	/// Challenge variant of MISSION_CLAIM. It takes the same CREW_ID and REWARD_ID attributes plus
	/// the challengeInstanceId to log against.
	/// </summary>
	public class LogChallengeEventRequest_MISSION_CLAIM : GSTypedRequest<LogChallengeEventRequest_MISSION_CLAIM, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_MISSION_CLAIM() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "MISSION_CLAIM");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		/// <summary>
		/// Names the challenge this event is recorded under.
		/// </summary>
		public LogChallengeEventRequest_MISSION_CLAIM SetChallengeInstanceId(string challengeInstanceId)
		{
      request.AddString("challengeInstanceId", challengeInstanceId);
      return this;
		}
		
		public LogChallengeEventRequest_MISSION_CLAIM Set_CREW_ID( string value )
		{
			request.AddString("CREW_ID", value);
			return this;
		}
		public LogChallengeEventRequest_MISSION_CLAIM Set_REWARD_ID( string value )
		{
			request.AddString("REWARD_ID", value);
			return this;
		}
	}
}
