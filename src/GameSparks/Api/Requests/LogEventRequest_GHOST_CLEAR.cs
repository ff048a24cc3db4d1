using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	/// <summary>
	/// LogEventRequest for GHOST_CLEAR. It sends only the event key, with no attributes.
	/// </summary>
	public class LogEventRequest_GHOST_CLEAR : GSTypedRequest<LogEventRequest_GHOST_CLEAR, LogEventResponse>
	{
		public LogEventRequest_GHOST_CLEAR() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GHOST_CLEAR");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
	}
}
