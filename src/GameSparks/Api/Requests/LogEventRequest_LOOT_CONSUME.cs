using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	/// <summary>
	/// LogEventRequest for LOOT_CONSUME. Its single attribute is the LOOT_ID string.
	/// </summary>
	public class LogEventRequest_LOOT_CONSUME : GSTypedRequest<LogEventRequest_LOOT_CONSUME, LogEventResponse>
	{
		public LogEventRequest_LOOT_CONSUME() : base("LogEventRequest")
		{
			request.AddString("eventKey", "LOOT_CONSUME");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_LOOT_CONSUME Set_LOOT_ID( string value )
		{
			request.AddString("LOOT_ID", value);
			return this;
		}
	}
}
