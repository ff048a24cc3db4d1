using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	/// <summary>
	/// LogEventRequest for MISSION_CLAIM. It carries CREW_ID and REWARD_ID strings, and each setter
	/// returns this for chaining.
	/// </summary>
	public class LogEventRequest_MISSION_CLAIM : GSTypedRequest<LogEventRequest_MISSION_CLAIM, LogEventResponse>
	{
		public LogEventRequest_MISSION_CLAIM() : base("LogEventRequest")
		{
			request.AddString("eventKey", "MISSION_CLAIM");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_MISSION_CLAIM Set_CREW_ID( string value )
		{
			request.AddString("CREW_ID", value);
			return this;
		}
		public LogEventRequest_MISSION_CLAIM Set_REWARD_ID( string value )
		{
			request.AddString("REWARD_ID", value);
			return this;
		}
	}
}
