/*
 * Builds GameSparks log-event requests, with one builder class for each event key. Each class sets
 * a base request type, either LogEventRequest or LogChallengeEventRequest, and its constructor
 * writes a fixed eventKey into the inherited request object before any setter can run. Each setter
 * writes one named attribute and returns the same instance, so calls chain. Text goes through
 * AddString and whole numbers go through AddNumber as long. BuildResponse wraps the raw reply in
 * the response type named by the class's second generic argument, and the challenge builders also
 * take a challengeInstanceId.
 */
namespace GameSparks.Api.Requests{
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// Builds a standard LogEventRequest for the RACE_END key. It carries finish data, per-category
	/// scores, totals and session details, and none of these are set unless the caller asks. For
	/// example, new LogEventRequest_RACE_END().Set_FINISH_POS(2).Set_TOTAL_SCORE(1500) holds
	/// eventKey "RACE_END", FINISH_POS 2 and TOTAL_SCORE 1500, and nothing else.
	/// </summary>
	public class LogEventRequest_RACE_END : GSTypedRequest<LogEventRequest_RACE_END, LogEventResponse>
	{
		/// <summary>
		/// Passing "LogEventRequest" to the base constructor picks the request type. Adding
		/// eventKey here ensures that every instance carries RACE_END, even when no setter is
		/// called.
		/// </summary>
		public LogEventRequest_RACE_END() : base("LogEventRequest")
		{
			request.AddString("eventKey", "RACE_END");
		}
		
		/// <summary>
		/// Casts the generic reply to GSData so it can be wrapped in a LogEventResponse. This
		/// return type must match the second generic argument of the class declaration.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		/// <summary>
		/// FINISH_TIME is sent as text, not as a number. The caller chooses its format, and this
		/// class neither parses nor checks it.
		/// </summary>
		public LogEventRequest_RACE_END Set_FINISH_TIME( string value )
		{
			request.AddString("FINISH_TIME", value);
			return this;
		}
		/// <summary>
		/// FINISH_POS is stored as a long through AddNumber, so a position such as 1 or 3 goes out
		/// as a number rather than as text.
		/// </summary>
		public LogEventRequest_RACE_END Set_FINISH_POS( long value )
		{
			request.AddNumber("FINISH_POS", value);
			return this;
		}
		/// <summary>
		/// Each SCORE_ setter writes its own key and does no arithmetic. Setting SCORE_CS to 100
		/// and SCORE_SS to 50 does not change TOTAL_SCORE.
		/// </summary>
		public LogEventRequest_RACE_END Set_SCORE_CS( long value )
		{
			request.AddNumber("SCORE_CS", value);
			return this;
		}
		public LogEventRequest_RACE_END Set_SCORE_PCS( long value )
		{
			request.AddNumber("SCORE_PCS", value);
			return this;
		}
		public LogEventRequest_RACE_END Set_SCORE_SS( long value )
		{
			request.AddNumber("SCORE_SS", value);
			return this;
		}
		public LogEventRequest_RACE_END Set_SCORE_PSS( long value )
		{
			request.AddNumber("SCORE_PSS", value);
			return this;
		}
		public LogEventRequest_RACE_END Set_SCORE_WB( long value )
		{
			request.AddNumber("SCORE_WB", value);
			return this;
		}
		public LogEventRequest_RACE_END Set_SCORE_BF( long value )
		{
			request.AddNumber("SCORE_BF", value);
			return this;
		}
		public LogEventRequest_RACE_END Set_SCORE_PU( long value )
		{
			request.AddNumber("SCORE_PU", value);
			return this;
		}
		public LogEventRequest_RACE_END Set_SCORE_SPU( long value )
		{
			request.AddNumber("SCORE_SPU", value);
			return this;
		}
		public LogEventRequest_RACE_END Set_SCORE_FLF( long value )
		{
			request.AddNumber("SCORE_FLF", value);
			return this;
		}
		/// <summary>
		/// SESSION_KEY is passed through as a plain string, with no validation here.
		/// </summary>
		public LogEventRequest_RACE_END Set_SESSION_KEY( string value )
		{
			request.AddString("SESSION_KEY", value);
			return this;
		}
		/// <summary>
		/// RACE_ENDTIME is a separate string from FINISH_TIME. Each key is written only by its own
		/// setter, so setting one never fills in the other.
		/// </summary>
		public LogEventRequest_RACE_END Set_RACE_ENDTIME( string value )
		{
			request.AddString("RACE_ENDTIME", value);
			return this;
		}
		/// <summary>
		/// RACE_MODE is a string here, whereas the GHOST_MATCH builders send their game mode as a
		/// long under a different key.
		/// </summary>
		public LogEventRequest_RACE_END Set_RACE_MODE( string value )
		{
			request.AddString("RACE_MODE", value);
			return this;
		}
		/// <summary>
		/// TOTAL_SCORE is set separately from the SCORE_ fields. Keeping it consistent with them is
		/// the caller's job, because nothing here adds them up.
		/// </summary>
		public LogEventRequest_RACE_END Set_TOTAL_SCORE( long value )
		{
			request.AddNumber("TOTAL_SCORE", value);
			return this;
		}
		/// <summary>
		/// TOTAL_XP is written as a long through AddNumber. The class sets no range, so zero or
		/// negative values are sent as given.
		/// </summary>
		public LogEventRequest_RACE_END Set_TOTAL_XP( long value )
		{
			request.AddNumber("TOTAL_XP", value);
			return this;
		}
		public LogEventRequest_RACE_END Set_TOTAL_COIN( long value )
		{
			request.AddNumber("TOTAL_COIN", value);
			return this;
		}
		/// <summary>
		/// These later SCORE_ setters work the same way as the earlier ones. Where a setter appears
		/// in the class has no effect, because each writes a different key.
		/// </summary>
		public LogEventRequest_RACE_END Set_SCORE_FCS( long value )
		{
			request.AddNumber("SCORE_FCS", value);
			return this;
		}
		public LogEventRequest_RACE_END Set_SCORE_DS( long value )
		{
			request.AddNumber("SCORE_DS", value);
			return this;
		}
		public LogEventRequest_RACE_END Set_SCORE_MM( long value )
		{
			request.AddNumber("SCORE_MM", value);
			return this;
		}
		public LogEventRequest_RACE_END Set_SCORE_FP( long value )
		{
			request.AddNumber("SCORE_FP", value);
			return this;
		}
	}
	/// <summary>
	/// Builds the challenge form of RACE_END: the same event key and attributes, sent through
	/// LogChallengeEventRequest and answered with a LogChallengeEventResponse. Keep its setters in
	/// step with LogEventRequest_RACE_END, because the two classes repeat the same keys and value
	/// types.
	/// </summary>
	public class LogChallengeEventRequest_RACE_END : GSTypedRequest<LogChallengeEventRequest_RACE_END, LogChallengeEventResponse>
	{
		/// <summary>
		/// The base type name here is "LogChallengeEventRequest". This is the only difference in
		/// construction from the standard builder.
		/// </summary>
		public LogChallengeEventRequest_RACE_END() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "RACE_END");
		}
		
		/// <summary>
		/// Wraps the reply as a LogChallengeEventResponse, matching the second generic argument of
		/// this class.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		/// <summary>
		/// Writes challengeInstanceId, which only the challenge builders in this file expose. The
		/// value is passed through without checks, and the setter returns this so it can be chained
		/// with the event attributes.
		/// </summary>
		public LogChallengeEventRequest_RACE_END SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		/// <summary>
		/// The setters from here on mirror the RACE_END standard builder key for key. For example,
		/// FINISH_TIME stays a string and FINISH_POS stays a long.
		/// </summary>
		public LogChallengeEventRequest_RACE_END Set_FINISH_TIME( string value )
		{
			request.AddString("FINISH_TIME", value);
			return this;
		}
		public LogChallengeEventRequest_RACE_END Set_FINISH_POS( long value )
		{
			request.AddNumber("FINISH_POS", value);
			return this;
		}
		public LogChallengeEventRequest_RACE_END Set_SCORE_CS( long value )
		{
			request.AddNumber("SCORE_CS", value);
			return this;
		}
		public LogChallengeEventRequest_RACE_END Set_SCORE_PCS( long value )
		{
			request.AddNumber("SCORE_PCS", value);
			return this;
		}
		public LogChallengeEventRequest_RACE_END Set_SCORE_SS( long value )
		{
			request.AddNumber("SCORE_SS", value);
			return this;
		}
		public LogChallengeEventRequest_RACE_END Set_SCORE_PSS( long value )
		{
			request.AddNumber("SCORE_PSS", value);
			return this;
		}
		public LogChallengeEventRequest_RACE_END Set_SCORE_WB( long value )
		{
			request.AddNumber("SCORE_WB", value);
			return this;
		}
		public LogChallengeEventRequest_RACE_END Set_SCORE_BF( long value )
		{
			request.AddNumber("SCORE_BF", value);
			return this;
		}
		public LogChallengeEventRequest_RACE_END Set_SCORE_PU( long value )
		{
			request.AddNumber("SCORE_PU", value);
			return this;
		}
		public LogChallengeEventRequest_RACE_END Set_SCORE_SPU( long value )
		{
			request.AddNumber("SCORE_SPU", value);
			return this;
		}
		public LogChallengeEventRequest_RACE_END Set_SCORE_FLF( long value )
		{
			request.AddNumber("SCORE_FLF", value);
			return this;
		}
		public LogChallengeEventRequest_RACE_END Set_SESSION_KEY( string value )
		{
			request.AddString("SESSION_KEY", value);
			return this;
		}
		public LogChallengeEventRequest_RACE_END Set_RACE_ENDTIME( string value )
		{
			request.AddString("RACE_ENDTIME", value);
			return this;
		}
		public LogChallengeEventRequest_RACE_END Set_RACE_MODE( string value )
		{
			request.AddString("RACE_MODE", value);
			return this;
		}
		/// <summary>
		/// TOTAL_SCORE is again independent of the SCORE_ fields in this challenge form.
		/// </summary>
		public LogChallengeEventRequest_RACE_END Set_TOTAL_SCORE( long value )
		{
			request.AddNumber("TOTAL_SCORE", value);
			return this;
		}
		public LogChallengeEventRequest_RACE_END Set_TOTAL_XP( long value )
		{
			request.AddNumber("TOTAL_XP", value);
			return this;
		}
		public LogChallengeEventRequest_RACE_END Set_TOTAL_COIN( long value )
		{
			request.AddNumber("TOTAL_COIN", value);
			return this;
		}
		public LogChallengeEventRequest_RACE_END Set_SCORE_FCS( long value )
		{
			request.AddNumber("SCORE_FCS", value);
			return this;
		}
		public LogChallengeEventRequest_RACE_END Set_SCORE_DS( long value )
		{
			request.AddNumber("SCORE_DS", value);
			return this;
		}
		public LogChallengeEventRequest_RACE_END Set_SCORE_MM( long value )
		{
			request.AddNumber("SCORE_MM", value);
			return this;
		}
		public LogChallengeEventRequest_RACE_END Set_SCORE_FP( long value )
		{
			request.AddNumber("SCORE_FP", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// Builds a standard LogEventRequest for EQUIP_CUSTOMIZATION. It has four string attributes,
	/// SUIT, TRAIL, BALL and EMOTE, and any of them can be left unset.
	/// </summary>
	public class LogEventRequest_EQUIP_CUSTOMIZATION : GSTypedRequest<LogEventRequest_EQUIP_CUSTOMIZATION, LogEventResponse>
	{
		/// <summary>
		/// Sets the request type, then adds eventKey "EQUIP_CUSTOMIZATION" before the caller can
		/// set anything else.
		/// </summary>
		public LogEventRequest_EQUIP_CUSTOMIZATION() : base("LogEventRequest")
		{
			request.AddString("eventKey", "EQUIP_CUSTOMIZATION");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		/// <summary>
		/// All four customization setters send strings, and this class checks none of them.
		/// </summary>
		public LogEventRequest_EQUIP_CUSTOMIZATION Set_SUIT( string value )
		{
			request.AddString("SUIT", value);
			return this;
		}
		public LogEventRequest_EQUIP_CUSTOMIZATION Set_TRAIL( string value )
		{
			request.AddString("TRAIL", value);
			return this;
		}
		public LogEventRequest_EQUIP_CUSTOMIZATION Set_BALL( string value )
		{
			request.AddString("BALL", value);
			return this;
		}
		public LogEventRequest_EQUIP_CUSTOMIZATION Set_EMOTE( string value )
		{
			request.AddString("EMOTE", value);
			return this;
		}
	}
	/// <summary>
	/// Challenge form of EQUIP_CUSTOMIZATION. It has the same four string attributes plus
	/// challengeInstanceId, and its reply is wrapped as a LogChallengeEventResponse.
	/// </summary>
	public class LogChallengeEventRequest_EQUIP_CUSTOMIZATION : GSTypedRequest<LogChallengeEventRequest_EQUIP_CUSTOMIZATION, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_EQUIP_CUSTOMIZATION() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "EQUIP_CUSTOMIZATION");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		/// <summary>
		/// Adds the challenge instance id to the same request object that holds the customization
		/// attributes.
		/// </summary>
		public LogChallengeEventRequest_EQUIP_CUSTOMIZATION SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_EQUIP_CUSTOMIZATION Set_SUIT( string value )
		{
			request.AddString("SUIT", value);
			return this;
		}
		public LogChallengeEventRequest_EQUIP_CUSTOMIZATION Set_TRAIL( string value )
		{
			request.AddString("TRAIL", value);
			return this;
		}
		public LogChallengeEventRequest_EQUIP_CUSTOMIZATION Set_BALL( string value )
		{
			request.AddString("BALL", value);
			return this;
		}
		public LogChallengeEventRequest_EQUIP_CUSTOMIZATION Set_EMOTE( string value )
		{
			request.AddString("EMOTE", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// Builds a standard LogEventRequest for LOOT_GET, with a string PID and a numeric RARITY. For
	/// example, Set_PID("p1").Set_RARITY(3) leaves eventKey "LOOT_GET", PID "p1" and RARITY 3 in
	/// the request.
	/// </summary>
	public class LogEventRequest_LOOT_GET : GSTypedRequest<LogEventRequest_LOOT_GET, LogEventResponse>
	{
		public LogEventRequest_LOOT_GET() : base("LogEventRequest")
		{
			request.AddString("eventKey", "LOOT_GET");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_LOOT_GET Set_PID( string value )
		{
			request.AddString("PID", value);
			return this;
		}
		/// <summary>
		/// RARITY is sent as a long. This class does not limit which values are allowed.
		/// </summary>
		public LogEventRequest_LOOT_GET Set_RARITY( long value )
		{
			request.AddNumber("RARITY", value);
			return this;
		}
	}
	/// <summary>
	/// Challenge form of LOOT_GET. It carries the same PID and RARITY attributes, plus
	/// challengeInstanceId.
	/// </summary>
	public class LogChallengeEventRequest_LOOT_GET : GSTypedRequest<LogChallengeEventRequest_LOOT_GET, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_LOOT_GET() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "LOOT_GET");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_LOOT_GET SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_LOOT_GET Set_PID( string value )
		{
			request.AddString("PID", value);
			return this;
		}
		/// <summary>
		/// Stays a long, as in the standard LOOT_GET builder, so both forms send RARITY the same
		/// way.
		/// </summary>
		public LogChallengeEventRequest_LOOT_GET Set_RARITY( long value )
		{
			request.AddNumber("RARITY", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// Builds a standard LogEventRequest for CREW_GETALL. It has no setters, so the request carries
	/// only the eventKey written by the constructor.
	/// </summary>
	public class LogEventRequest_CREW_GETALL : GSTypedRequest<LogEventRequest_CREW_GETALL, LogEventResponse>
	{
		public LogEventRequest_CREW_GETALL() : base("LogEventRequest")
		{
			request.AddString("eventKey", "CREW_GETALL");
		}
		
		/// <summary>
		/// Wraps the reply in a LogEventResponse. Whatever data the reply holds is read through
		/// that response type, not through this class.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
	}
	/// <summary>
	/// Challenge form of CREW_GETALL. Its only optional attribute is challengeInstanceId.
	/// </summary>
	public class LogChallengeEventRequest_CREW_GETALL : GSTypedRequest<LogChallengeEventRequest_CREW_GETALL, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_CREW_GETALL() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "CREW_GETALL");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_CREW_GETALL SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// Builds a standard LogEventRequest for LOOT_GETALL. There are no attributes beyond the fixed
	/// eventKey.
	/// </summary>
	public class LogEventRequest_LOOT_GETALL : GSTypedRequest<LogEventRequest_LOOT_GETALL, LogEventResponse>
	{
		public LogEventRequest_LOOT_GETALL() : base("LogEventRequest")
		{
			request.AddString("eventKey", "LOOT_GETALL");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
	}
	/// <summary>
	/// Challenge form of LOOT_GETALL, adding only the challengeInstanceId setter.
	/// </summary>
	public class LogChallengeEventRequest_LOOT_GETALL : GSTypedRequest<LogChallengeEventRequest_LOOT_GETALL, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_LOOT_GETALL() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "LOOT_GETALL");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_LOOT_GETALL SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// Builds a standard LogEventRequest for TIMERS_GET, with a single string PID attribute.
	/// </summary>
	public class LogEventRequest_TIMERS_GET : GSTypedRequest<LogEventRequest_TIMERS_GET, LogEventResponse>
	{
		public LogEventRequest_TIMERS_GET() : base("LogEventRequest")
		{
			request.AddString("eventKey", "TIMERS_GET");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		/// <summary>
		/// PID is sent as a string, the same way as in the LOOT_GET, LOAD_PLAYER and other builders
		/// here that take PID.
		/// </summary>
		public LogEventRequest_TIMERS_GET Set_PID( string value )
		{
			request.AddString("PID", value);
			return this;
		}
	}
	/// <summary>
	/// Challenge form of TIMERS_GET. It has PID plus challengeInstanceId.
	/// </summary>
	public class LogChallengeEventRequest_TIMERS_GET : GSTypedRequest<LogChallengeEventRequest_TIMERS_GET, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_TIMERS_GET() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "TIMERS_GET");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_TIMERS_GET SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_TIMERS_GET Set_PID( string value )
		{
			request.AddString("PID", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// Builds a standard LogEventRequest for GHOST_MATCH. It has two string short codes and four
	/// numeric attributes, each sent as a long. Example: Set_ARENA_SHORT_CODE("a").Set_LEAGUE(2)
	/// leaves eventKey, ARENA_SHORT_CODE "a" and LEAGUE 2 in the request.
	/// </summary>
	public class LogEventRequest_GHOST_MATCH : GSTypedRequest<LogEventRequest_GHOST_MATCH, LogEventResponse>
	{
		public LogEventRequest_GHOST_MATCH() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GHOST_MATCH");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		/// <summary>
		/// The arena and level short codes are strings, passed through unchanged.
		/// </summary>
		public LogEventRequest_GHOST_MATCH Set_ARENA_SHORT_CODE( string value )
		{
			request.AddString("ARENA_SHORT_CODE", value);
			return this;
		}
		public LogEventRequest_GHOST_MATCH Set_LEVEL_SHORT_CODE( string value )
		{
			request.AddString("LEVEL_SHORT_CODE", value);
			return this;
		}
		/// <summary>
		/// BOSS_MODE is written as a long through AddNumber, not as a boolean. Callers must pick
		/// the number themselves.
		/// </summary>
		public LogEventRequest_GHOST_MATCH Set_BOSS_MODE( long value )
		{
			request.AddNumber("BOSS_MODE", value);
			return this;
		}
		public LogEventRequest_GHOST_MATCH Set_LEAGUE( long value )
		{
			request.AddNumber("LEAGUE", value);
			return this;
		}
		/// <summary>
		/// GAME_MODE here is numeric, while RACE_END uses a string RACE_MODE. Keep the types in
		/// mind when changing either builder.
		/// </summary>
		public LogEventRequest_GHOST_MATCH Set_GAME_MODE( long value )
		{
			request.AddNumber("GAME_MODE", value);
			return this;
		}
		/// <summary>
		/// LEVEL_VERSION is a long with no range checks, and it is independent of LEVEL_SHORT_CODE.
		/// </summary>
		public LogEventRequest_GHOST_MATCH Set_LEVEL_VERSION( long value )
		{
			request.AddNumber("LEVEL_VERSION", value);
			return this;
		}
	}
	/// <summary>
	/// Challenge form of GHOST_MATCH. It has the same six attributes with the same types, plus
	/// challengeInstanceId.
	/// </summary>
	public class LogChallengeEventRequest_GHOST_MATCH : GSTypedRequest<LogChallengeEventRequest_GHOST_MATCH, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GHOST_MATCH() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GHOST_MATCH");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_GHOST_MATCH SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_GHOST_MATCH Set_ARENA_SHORT_CODE( string value )
		{
			request.AddString("ARENA_SHORT_CODE", value);
			return this;
		}
		public LogChallengeEventRequest_GHOST_MATCH Set_LEVEL_SHORT_CODE( string value )
		{
			request.AddString("LEVEL_SHORT_CODE", value);
			return this;
		}
		/// <summary>
		/// The same long encoding as the standard GHOST_MATCH builder, so both forms send BOSS_MODE
		/// identically.
		/// </summary>
		public LogChallengeEventRequest_GHOST_MATCH Set_BOSS_MODE( long value )
		{
			request.AddNumber("BOSS_MODE", value);
			return this;
		}
		public LogChallengeEventRequest_GHOST_MATCH Set_LEAGUE( long value )
		{
			request.AddNumber("LEAGUE", value);
			return this;
		}
		public LogChallengeEventRequest_GHOST_MATCH Set_GAME_MODE( long value )
		{
			request.AddNumber("GAME_MODE", value);
			return this;
		}
		public LogChallengeEventRequest_GHOST_MATCH Set_LEVEL_VERSION( long value )
		{
			request.AddNumber("LEVEL_VERSION", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// Builds a standard LogEventRequest for GIVE_DEBUG_LOOT_CRATE, carrying only a string PID.
	/// </summary>
	public class LogEventRequest_GIVE_DEBUG_LOOT_CRATE : GSTypedRequest<LogEventRequest_GIVE_DEBUG_LOOT_CRATE, LogEventResponse>
	{
		public LogEventRequest_GIVE_DEBUG_LOOT_CRATE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GIVE_DEBUG_LOOT_CRATE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		/// <summary>
		/// PID is added as a string. Leaving it unset means the request holds only the eventKey.
		/// </summary>
		public LogEventRequest_GIVE_DEBUG_LOOT_CRATE Set_PID( string value )
		{
			request.AddString("PID", value);
			return this;
		}
	}
	/// <summary>
	/// Challenge form of GIVE_DEBUG_LOOT_CRATE. It has PID plus challengeInstanceId.
	/// </summary>
	public class LogChallengeEventRequest_GIVE_DEBUG_LOOT_CRATE : GSTypedRequest<LogChallengeEventRequest_GIVE_DEBUG_LOOT_CRATE, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GIVE_DEBUG_LOOT_CRATE() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GIVE_DEBUG_LOOT_CRATE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_GIVE_DEBUG_LOOT_CRATE SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_GIVE_DEBUG_LOOT_CRATE Set_PID( string value )
		{
			request.AddString("PID", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// Builds a standard LogEventRequest for CREW_LEVELUP. Its one attribute is CREW_ID.
	/// </summary>
	public class LogEventRequest_CREW_LEVELUP : GSTypedRequest<LogEventRequest_CREW_LEVELUP, LogEventResponse>
	{
		public LogEventRequest_CREW_LEVELUP() : base("LogEventRequest")
		{
			request.AddString("eventKey", "CREW_LEVELUP");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		/// <summary>
		/// CREW_ID is sent as a string, not a number, so any numeric identifier must be turned into
		/// text before the call.
		/// </summary>
		public LogEventRequest_CREW_LEVELUP Set_CREW_ID( string value )
		{
			request.AddString("CREW_ID", value);
			return this;
		}
	}
	/// <summary>
	/// Challenge form of CREW_LEVELUP. It has CREW_ID plus challengeInstanceId.
	/// </summary>
	public class LogChallengeEventRequest_CREW_LEVELUP : GSTypedRequest<LogChallengeEventRequest_CREW_LEVELUP, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_CREW_LEVELUP() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "CREW_LEVELUP");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_CREW_LEVELUP SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_CREW_LEVELUP Set_CREW_ID( string value )
		{
			request.AddString("CREW_ID", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// Builds a standard LogEventRequest for LEVEL_LOADALL. It has no attributes beyond the fixed
	/// eventKey.
	/// </summary>
	public class LogEventRequest_LEVEL_LOADALL : GSTypedRequest<LogEventRequest_LEVEL_LOADALL, LogEventResponse>
	{
		public LogEventRequest_LEVEL_LOADALL() : base("LogEventRequest")
		{
			request.AddString("eventKey", "LEVEL_LOADALL");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
	}
	/// <summary>
	/// Challenge form of LEVEL_LOADALL. Its only setter is challengeInstanceId.
	/// </summary>
	public class LogChallengeEventRequest_LEVEL_LOADALL : GSTypedRequest<LogChallengeEventRequest_LEVEL_LOADALL, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_LEVEL_LOADALL() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "LEVEL_LOADALL");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_LEVEL_LOADALL SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// Builds a standard LogEventRequest for LOAD_PLAYER, with a single string PID.
	/// </summary>
	public class LogEventRequest_LOAD_PLAYER : GSTypedRequest<LogEventRequest_LOAD_PLAYER, LogEventResponse>
	{
		public LogEventRequest_LOAD_PLAYER() : base("LogEventRequest")
		{
			request.AddString("eventKey", "LOAD_PLAYER");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		/// <summary>
		/// Writes PID as a string and returns the same instance for chaining.
		/// </summary>
		public LogEventRequest_LOAD_PLAYER Set_PID( string value )
		{
			request.AddString("PID", value);
			return this;
		}
	}
	/// <summary>
	/// Challenge form of LOAD_PLAYER. It has PID plus challengeInstanceId.
	/// </summary>
	public class LogChallengeEventRequest_LOAD_PLAYER : GSTypedRequest<LogChallengeEventRequest_LOAD_PLAYER, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_LOAD_PLAYER() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "LOAD_PLAYER");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_LOAD_PLAYER SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_LOAD_PLAYER Set_PID( string value )
		{
			request.AddString("PID", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// Builds a standard LogEventRequest for PLAYER_REFRESH_CURRENCIES. It has no attributes, so
	/// the eventKey is the whole payload set here.
	/// </summary>
	public class LogEventRequest_PLAYER_REFRESH_CURRENCIES : GSTypedRequest<LogEventRequest_PLAYER_REFRESH_CURRENCIES, LogEventResponse>
	{
		public LogEventRequest_PLAYER_REFRESH_CURRENCIES() : base("LogEventRequest")
		{
			request.AddString("eventKey", "PLAYER_REFRESH_CURRENCIES");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
	}
	/// <summary>
	/// Challenge form of PLAYER_REFRESH_CURRENCIES. Its only optional attribute is
	/// challengeInstanceId.
	/// </summary>
	public class LogChallengeEventRequest_PLAYER_REFRESH_CURRENCIES : GSTypedRequest<LogChallengeEventRequest_PLAYER_REFRESH_CURRENCIES, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_PLAYER_REFRESH_CURRENCIES() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "PLAYER_REFRESH_CURRENCIES");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_PLAYER_REFRESH_CURRENCIES SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// Builds a standard LogEventRequest for CREW_SHUTTLE, with no attributes beyond the eventKey.
	/// </summary>
	public class LogEventRequest_CREW_SHUTTLE : GSTypedRequest<LogEventRequest_CREW_SHUTTLE, LogEventResponse>
	{
		public LogEventRequest_CREW_SHUTTLE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "CREW_SHUTTLE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
	}
	/// <summary>
	/// Challenge form of CREW_SHUTTLE, adding only challengeInstanceId.
	/// </summary>
	public class LogChallengeEventRequest_CREW_SHUTTLE : GSTypedRequest<LogChallengeEventRequest_CREW_SHUTTLE, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_CREW_SHUTTLE() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "CREW_SHUTTLE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_CREW_SHUTTLE SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// Builds a standard LogEventRequest for race_analysis. This key is written in lowercase,
	/// unlike the other event keys in this file, and is sent exactly as spelled.
	/// </summary>
	public class LogEventRequest_race_analysis : GSTypedRequest<LogEventRequest_race_analysis, LogEventResponse>
	{
		public LogEventRequest_race_analysis() : base("LogEventRequest")
		{
			// The literal "race_analysis" must keep this exact spelling and case, because it is
			// added unchanged as the eventKey.
			request.AddString("eventKey", "race_analysis");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
	}
	/// <summary>
	/// Challenge form of race_analysis. It uses the same lowercase key and adds only
	/// challengeInstanceId.
	/// </summary>
	public class LogChallengeEventRequest_race_analysis : GSTypedRequest<LogChallengeEventRequest_race_analysis, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_race_analysis() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "race_analysis");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_race_analysis SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// Builds a standard LogEventRequest for RESET_PLAYER, with a string PID. Unlike the other
	/// event keys here, RESET_PLAYER has only this standard-event builder and no challenge form.
	/// </summary>
	public class LogEventRequest_RESET_PLAYER : GSTypedRequest<LogEventRequest_RESET_PLAYER, LogEventResponse>
	{
		public LogEventRequest_RESET_PLAYER() : base("LogEventRequest")
		{
			// Adds eventKey "RESET_PLAYER" at construction, so the key is present even if PID is
			// never set.
			request.AddString("eventKey", "RESET_PLAYER");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		/// <summary>
		/// PID is sent as a string with no checks. Leaving it unset sends the event with the
		/// eventKey alone.
		/// </summary>
		public LogEventRequest_RESET_PLAYER Set_PID( string value )
		{
			request.AddString("PID", value);
			return this;
		}
	}
}
