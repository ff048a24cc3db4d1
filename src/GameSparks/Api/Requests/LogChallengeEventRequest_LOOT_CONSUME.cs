using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	/// <summary>
	/// Challenge variant of LOOT_CONSUME. It sends LOOT_ID plus the challengeInstanceId to log
	/// against.
	/// </summary>
	public class LogChallengeEventRequest_LOOT_CONSUME : GSTypedRequest<LogChallengeEventRequest_LOOT_CONSUME, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_LOOT_CONSUME() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "LOOT_CONSUME");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		/// <summary>
		/// Names the challenge this event is recorded under.
		/// </summary>
		public LogChallengeEventRequest_LOOT_CONSUME SetChallengeInstanceId(string challengeInstanceId)
		{
      request.AddString("challengeInstanceId", challengeInstanceId);
      return this;
		}
		
		public LogChallengeEventRequest_LOOT_CONSUME Set_LOOT_ID( string value )
		{
			request.AddString("LOOT_ID", value);
			return this;
		}
	}
}
