using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	/// <summary>
	/// Challenge variant of GHOST_CLEAR. Only the event key and challengeInstanceId are sent.
	/// </summary>
	public class LogChallengeEventRequest_GHOST_CLEAR : GSTypedRequest<LogChallengeEventRequest_GHOST_CLEAR, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GHOST_CLEAR() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GHOST_CLEAR");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		/// <summary>
		/// Names the challenge this event is recorded under.
		/// </summary>
		public LogChallengeEventRequest_GHOST_CLEAR SetChallengeInstanceId(string challengeInstanceId)
		{
      request.AddString("challengeInstanceId", challengeInstanceId);
      return this;
		}
		
	}
}
