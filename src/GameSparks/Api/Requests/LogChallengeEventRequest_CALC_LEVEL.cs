using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	/// <summary>
	/// Challenge variant of CALC_LEVEL. It takes the same attributes, plus challengeInstanceId
	/// naming the challenge the event is logged against.
	/// </summary>
	public class LogChallengeEventRequest_CALC_LEVEL : GSTypedRequest<LogChallengeEventRequest_CALC_LEVEL, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_CALC_LEVEL() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "CALC_LEVEL");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		/// <summary>
		/// The target challenge for the event; every setter returns this so calls chain.
		/// </summary>
		public LogChallengeEventRequest_CALC_LEVEL SetChallengeInstanceId(string challengeInstanceId)
		{
      request.AddString("challengeInstanceId", challengeInstanceId);
      return this;
		}
		
		public LogChallengeEventRequest_CALC_LEVEL Set_CURRENT_XP( long value )
		{
			request.AddNumber("CURRENT_XP", value);
			return this;
		}
		public LogChallengeEventRequest_CALC_LEVEL Set_ADD_POINTS( long value )
		{
			request.AddNumber("ADD_POINTS", value);
			return this;
		}
	}
}
