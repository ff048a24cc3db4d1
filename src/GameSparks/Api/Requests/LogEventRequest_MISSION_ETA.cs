using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	/// <summary>
	/// LogEventRequest for MISSION_ETA. Its single attribute is the CREW_ID string.
	/// </summary>
	public class LogEventRequest_MISSION_ETA : GSTypedRequest<LogEventRequest_MISSION_ETA, LogEventResponse>
	{
		public LogEventRequest_MISSION_ETA() : base("LogEventRequest")
		{
			request.AddString("eventKey", "MISSION_ETA");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_MISSION_ETA Set_CREW_ID( string value )
		{
			request.AddString("CREW_ID", value);
			return this;
		}
	}
}
