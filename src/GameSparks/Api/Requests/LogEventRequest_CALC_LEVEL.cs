using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	/// <summary>
	/// LogEventRequest for the CALC_LEVEL event. Each setter adds one attribute and returns this so
	/// calls chain.
	/// </summary>
	public class LogEventRequest_CALC_LEVEL : GSTypedRequest<LogEventRequest_CALC_LEVEL, LogEventResponse>
	{
		public LogEventRequest_CALC_LEVEL() : base("LogEventRequest")
		{
			request.AddString("eventKey", "CALC_LEVEL");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_CALC_LEVEL Set_CURRENT_XP( long value )
		{
			request.AddNumber("CURRENT_XP", value);
			return this;
		}
		public LogEventRequest_CALC_LEVEL Set_ADD_POINTS( long value )
		{
			request.AddNumber("ADD_POINTS", value);
			return this;
		}
	}
}
