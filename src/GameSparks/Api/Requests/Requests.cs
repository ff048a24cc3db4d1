/*
 * Defines one request class per server event key, in two kinds: LogEventRequest classes and
 * LogChallengeEventRequest classes. Each constructor fixes the eventKey field. Each Set_ method
 * writes one attribute under a fixed key, using AddString, AddNumber or AddObject, and returns the
 * same instance so calls can chain before sending. Every key except RESET_PLAYER has both kinds;
 * the challenge kind adds SetChallengeInstanceId and otherwise repeats the plain kind's keys and
 * value types. BuildResponse wraps replies in the shared LogEventResponse or
 * LogChallengeEventResponse, so no class here exposes event-specific reply fields.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	/// <summary>
	/// RESET_PLAYER exists only in the challenge kind. Its payload is eventKey, an optional
	/// challengeInstanceId and PID.
	/// </summary>
	public class LogChallengeEventRequest_RESET_PLAYER : GSTypedRequest<LogChallengeEventRequest_RESET_PLAYER, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_RESET_PLAYER() : base("LogChallengeEventRequest")
		{
			// The base constructor names the request type and this line chooses the event; without
			// it, the payload names no event at all. Setters only add attribute keys, so this
			// value stays as written here.
			request.AddString("eventKey", "RESET_PLAYER");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// The as-cast yields null when the reply object is not a GSData. Whatever the cast
			// yields goes straight to the response constructor.
			return new LogChallengeEventResponse(response as GSData);
		}

		public LogChallengeEventRequest_RESET_PLAYER SetChallengeInstanceId(string challengeInstanceId)
		{
			// Every challenge class has this setter and no plain LogEventRequest class does. It is
			// the only payload difference between the two kinds of the same event.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_RESET_PLAYER Set_PID(string value)
		{
			// The key string is written as is, so changing its spelling changes the attribute the
			// payload carries.
			request.AddString("PID", value);
			return this;
		}
	}

	/// <summary>
	/// A plain event with four string attributes: arena id, league name, level id and PID. The
	/// challenge twin below repeats these four with the same keys.
	/// </summary>
	public class LogEventRequest_BOSS_RESUME : GSTypedRequest<LogEventRequest_BOSS_RESUME, LogEventResponse>
	{
		public LogEventRequest_BOSS_RESUME() : base("LogEventRequest")
		{
			request.AddString("eventKey", "BOSS_RESUME");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// Every plain class here returns the shared LogEventResponse, so the reply has no
			// event-specific typed fields.
			return new LogEventResponse(response as GSData);
		}

		public LogEventRequest_BOSS_RESUME Set_ARENA_ID(string value)
		{
			request.AddString("ARENA_ID", value);
			return this;
		}

		public LogEventRequest_BOSS_RESUME Set_LEAUGE_NAME(string value)
		{
			request.AddString("LEAUGE_NAME", value);
			return this;
		}

		public LogEventRequest_BOSS_RESUME Set_LEVEL_ID(string value)
		{
			request.AddString("LEVEL_ID", value);
			return this;
		}

		public LogEventRequest_BOSS_RESUME Set_PID(string value)
		{
			request.AddString("PID", value);
			return this;
		}
	}

	/// <summary>
	/// The challenge twin of BOSS_RESUME. Its four attribute setters mirror the plain class key for
	/// key, plus the challenge instance id.
	/// </summary>
	public class LogChallengeEventRequest_BOSS_RESUME : GSTypedRequest<LogChallengeEventRequest_BOSS_RESUME, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_BOSS_RESUME() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "BOSS_RESUME");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response as GSData);
		}

		public LogChallengeEventRequest_BOSS_RESUME SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_BOSS_RESUME Set_ARENA_ID(string value)
		{
			request.AddString("ARENA_ID", value);
			return this;
		}

		public LogChallengeEventRequest_BOSS_RESUME Set_LEAUGE_NAME(string value)
		{
			request.AddString("LEAUGE_NAME", value);
			return this;
		}

		public LogChallengeEventRequest_BOSS_RESUME Set_LEVEL_ID(string value)
		{
			request.AddString("LEVEL_ID", value);
			return this;
		}

		public LogChallengeEventRequest_BOSS_RESUME Set_PID(string value)
		{
			request.AddString("PID", value);
			return this;
		}
	}

	/// <summary>
	/// The largest payload in this file: three string codes, six long fields and two nested GSData
	/// objects. The order of setter calls does not matter, because each setter writes its own key.
	/// </summary>
	public class LogEventRequest_GHOST_SAVE : GSTypedRequest<LogEventRequest_GHOST_SAVE, LogEventResponse>
	{
		public LogEventRequest_GHOST_SAVE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GHOST_SAVE");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		public LogEventRequest_GHOST_SAVE Set_UPLOAD_ID(string value)
		{
			request.AddString("UPLOAD_ID", value);
			return this;
		}

		public LogEventRequest_GHOST_SAVE Set_ARENA_SHORT_CODE(string value)
		{
			request.AddString("ARENA_SHORT_CODE", value);
			return this;
		}

		public LogEventRequest_GHOST_SAVE Set_LEVEL_SHORT_CODE(string value)
		{
			request.AddString("LEVEL_SHORT_CODE", value);
			return this;
		}

		/// <summary>
		/// The level version is a number, not a string, so it goes through AddNumber.
		/// </summary>
		public LogEventRequest_GHOST_SAVE Set_LEVEL_VERSION(long value)
		{
			request.AddNumber("LEVEL_VERSION", value);
			return this;
		}

		public LogEventRequest_GHOST_SAVE Set_GAME_MODE(long value)
		{
			request.AddNumber("GAME_MODE", value);
			return this;
		}

		public LogEventRequest_GHOST_SAVE Set_LEAGUE(long value)
		{
			request.AddNumber("LEAGUE", value);
			return this;
		}

		public LogEventRequest_GHOST_SAVE Set_FINISH_POS(long value)
		{
			request.AddNumber("FINISH_POS", value);
			return this;
		}

		public LogEventRequest_GHOST_SAVE Set_FINISH_TIME(long value)
		{
			request.AddNumber("FINISH_TIME", value);
			return this;
		}

		/// <summary>
		/// Takes a long rather than a bool, so the value goes out as a number under SAVE_AS_BOSS,
		/// for example 1 or 0, not as true or false.
		/// </summary>
		public LogEventRequest_GHOST_SAVE Set_SAVE_AS_BOSS(long value)
		{
			request.AddNumber("SAVE_AS_BOSS", value);
			return this;
		}

		public LogEventRequest_GHOST_SAVE Set_SKILLS(GSData value)
		{
			// AddObject nests the whole GSData under SKILLS, so the attribute is a sub-object
			// rather than a flat value. Its inner fields are whatever the caller put in.
			request.AddObject("SKILLS", value);
			return this;
		}

		public LogEventRequest_GHOST_SAVE Set_CUSTOMIZATION(GSData value)
		{
			// Nested the same way as SKILLS, under its own key.
			request.AddObject("CUSTOMIZATION", value);
			return this;
		}
	}

	/// <summary>
	/// The challenge twin of GHOST_SAVE, with the same eleven attribute setters and types plus the
	/// challenge instance id.
	/// </summary>
	public class LogChallengeEventRequest_GHOST_SAVE : GSTypedRequest<LogChallengeEventRequest_GHOST_SAVE, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GHOST_SAVE() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GHOST_SAVE");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response as GSData);
		}

		public LogChallengeEventRequest_GHOST_SAVE SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_GHOST_SAVE Set_UPLOAD_ID(string value)
		{
			request.AddString("UPLOAD_ID", value);
			return this;
		}

		public LogChallengeEventRequest_GHOST_SAVE Set_ARENA_SHORT_CODE(string value)
		{
			request.AddString("ARENA_SHORT_CODE", value);
			return this;
		}

		public LogChallengeEventRequest_GHOST_SAVE Set_LEVEL_SHORT_CODE(string value)
		{
			request.AddString("LEVEL_SHORT_CODE", value);
			return this;
		}

		public LogChallengeEventRequest_GHOST_SAVE Set_LEVEL_VERSION(long value)
		{
			request.AddNumber("LEVEL_VERSION", value);
			return this;
		}

		public LogChallengeEventRequest_GHOST_SAVE Set_GAME_MODE(long value)
		{
			request.AddNumber("GAME_MODE", value);
			return this;
		}

		public LogChallengeEventRequest_GHOST_SAVE Set_LEAGUE(long value)
		{
			request.AddNumber("LEAGUE", value);
			return this;
		}

		public LogChallengeEventRequest_GHOST_SAVE Set_FINISH_POS(long value)
		{
			request.AddNumber("FINISH_POS", value);
			return this;
		}

		public LogChallengeEventRequest_GHOST_SAVE Set_FINISH_TIME(long value)
		{
			request.AddNumber("FINISH_TIME", value);
			return this;
		}

		public LogChallengeEventRequest_GHOST_SAVE Set_SAVE_AS_BOSS(long value)
		{
			request.AddNumber("SAVE_AS_BOSS", value);
			return this;
		}

		public LogChallengeEventRequest_GHOST_SAVE Set_SKILLS(GSData value)
		{
			request.AddObject("SKILLS", value);
			return this;
		}

		public LogChallengeEventRequest_GHOST_SAVE Set_CUSTOMIZATION(GSData value)
		{
			request.AddObject("CUSTOMIZATION", value);
			return this;
		}
	}

	/// <summary>
	/// Identifies the player under PLAYER_ID, not under the PID key that RESET_PLAYER and
	/// BOSS_RESUME use. Copying a setter from those classes would therefore write a different key.
	/// </summary>
	public class LogEventRequest_BOSS_SKIP : GSTypedRequest<LogEventRequest_BOSS_SKIP, LogEventResponse>
	{
		public LogEventRequest_BOSS_SKIP() : base("LogEventRequest")
		{
			request.AddString("eventKey", "BOSS_SKIP");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		public LogEventRequest_BOSS_SKIP Set_PLAYER_ID(string value)
		{
			request.AddString("PLAYER_ID", value);
			return this;
		}

		public LogEventRequest_BOSS_SKIP Set_ARENA_SHORT_CODE(string value)
		{
			request.AddString("ARENA_SHORT_CODE", value);
			return this;
		}

		public LogEventRequest_BOSS_SKIP Set_LEAGUE_NAME(string value)
		{
			request.AddString("LEAGUE_NAME", value);
			return this;
		}
	}

	/// <summary>
	/// The challenge twin of BOSS_SKIP, with the same three string attributes.
	/// </summary>
	public class LogChallengeEventRequest_BOSS_SKIP : GSTypedRequest<LogChallengeEventRequest_BOSS_SKIP, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_BOSS_SKIP() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "BOSS_SKIP");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response as GSData);
		}

		public LogChallengeEventRequest_BOSS_SKIP SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_BOSS_SKIP Set_PLAYER_ID(string value)
		{
			request.AddString("PLAYER_ID", value);
			return this;
		}

		public LogChallengeEventRequest_BOSS_SKIP Set_ARENA_SHORT_CODE(string value)
		{
			request.AddString("ARENA_SHORT_CODE", value);
			return this;
		}

		public LogChallengeEventRequest_BOSS_SKIP Set_LEAGUE_NAME(string value)
		{
			request.AddString("LEAGUE_NAME", value);
			return this;
		}
	}

	/// <summary>
	/// Carries a single string attribute, CREW_ID.
	/// </summary>
	public class LogEventRequest_MISSION_SKIP : GSTypedRequest<LogEventRequest_MISSION_SKIP, LogEventResponse>
	{
		public LogEventRequest_MISSION_SKIP() : base("LogEventRequest")
		{
			request.AddString("eventKey", "MISSION_SKIP");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		public LogEventRequest_MISSION_SKIP Set_CREW_ID(string value)
		{
			request.AddString("CREW_ID", value);
			return this;
		}
	}

	/// <summary>
	/// The challenge twin of MISSION_SKIP: CREW_ID plus the optional challenge instance id.
	/// </summary>
	public class LogChallengeEventRequest_MISSION_SKIP : GSTypedRequest<LogChallengeEventRequest_MISSION_SKIP, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_MISSION_SKIP() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "MISSION_SKIP");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response as GSData);
		}

		public LogChallengeEventRequest_MISSION_SKIP SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_MISSION_SKIP Set_CREW_ID(string value)
		{
			request.AddString("CREW_ID", value);
			return this;
		}
	}

	/// <summary>
	/// Has no attributes, so the payload is only the event key and new
	/// LogEventRequest_SKIP_TUTORIAL() is already complete.
	/// </summary>
	public class LogEventRequest_SKIP_TUTORIAL : GSTypedRequest<LogEventRequest_SKIP_TUTORIAL, LogEventResponse>
	{
		public LogEventRequest_SKIP_TUTORIAL() : base("LogEventRequest")
		{
			request.AddString("eventKey", "SKIP_TUTORIAL");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}
	}

	/// <summary>
	/// Its only optional field is the challenge instance id; otherwise the payload is just the
	/// event key.
	/// </summary>
	public class LogChallengeEventRequest_SKIP_TUTORIAL : GSTypedRequest<LogChallengeEventRequest_SKIP_TUTORIAL, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SKIP_TUTORIAL() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "SKIP_TUTORIAL");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response as GSData);
		}

		public LogChallengeEventRequest_SKIP_TUTORIAL SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}

	/// <summary>
	/// Mixes string and number attributes: the arena, level and league are strings, while
	/// SYS_USTAMP and BOSS_MODE are longs.
	/// </summary>
	public class LogEventRequest_RACE_START : GSTypedRequest<LogEventRequest_RACE_START, LogEventResponse>
	{
		public LogEventRequest_RACE_START() : base("LogEventRequest")
		{
			request.AddString("eventKey", "RACE_START");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		public LogEventRequest_RACE_START Set_ARENA_ID(string value)
		{
			request.AddString("ARENA_ID", value);
			return this;
		}

		public LogEventRequest_RACE_START Set_LEVEL_ID(string value)
		{
			request.AddString("LEVEL_ID", value);
			return this;
		}

		public LogEventRequest_RACE_START Set_SYS_USTAMP(long value)
		{
			// The value is stored as given, so whatever unit the caller uses for the stamp goes
			// out unchanged.
			request.AddNumber("SYS_USTAMP", value);
			return this;
		}

		public LogEventRequest_RACE_START Set_BOSS_MODE(long value)
		{
			// Like SAVE_AS_BOSS, this is a long rather than a bool, so callers pass a number.
			request.AddNumber("BOSS_MODE", value);
			return this;
		}

		public LogEventRequest_RACE_START Set_LEAGUE_NAME(string value)
		{
			request.AddString("LEAGUE_NAME", value);
			return this;
		}
	}

	/// <summary>
	/// The challenge twin of RACE_START. It has the same five setters with the same types, plus the
	/// challenge instance id.
	/// </summary>
	public class LogChallengeEventRequest_RACE_START : GSTypedRequest<LogChallengeEventRequest_RACE_START, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_RACE_START() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "RACE_START");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response as GSData);
		}

		public LogChallengeEventRequest_RACE_START SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_RACE_START Set_ARENA_ID(string value)
		{
			request.AddString("ARENA_ID", value);
			return this;
		}

		public LogChallengeEventRequest_RACE_START Set_LEVEL_ID(string value)
		{
			request.AddString("LEVEL_ID", value);
			return this;
		}

		public LogChallengeEventRequest_RACE_START Set_SYS_USTAMP(long value)
		{
			request.AddNumber("SYS_USTAMP", value);
			return this;
		}

		public LogChallengeEventRequest_RACE_START Set_BOSS_MODE(long value)
		{
			request.AddNumber("BOSS_MODE", value);
			return this;
		}

		public LogChallengeEventRequest_RACE_START Set_LEAGUE_NAME(string value)
		{
			request.AddString("LEAGUE_NAME", value);
			return this;
		}
	}

	/// <summary>
	/// Takes two strings, a short code and a crew id. CREW_ID is the same key that MISSION_SKIP
	/// writes.
	/// </summary>
	public class LogEventRequest_MISSION_START : GSTypedRequest<LogEventRequest_MISSION_START, LogEventResponse>
	{
		public LogEventRequest_MISSION_START() : base("LogEventRequest")
		{
			request.AddString("eventKey", "MISSION_START");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		public LogEventRequest_MISSION_START Set_SHORT_CODE(string value)
		{
			request.AddString("SHORT_CODE", value);
			return this;
		}

		public LogEventRequest_MISSION_START Set_CREW_ID(string value)
		{
			request.AddString("CREW_ID", value);
			return this;
		}
	}

	/// <summary>
	/// The challenge twin of MISSION_START.
	/// </summary>
	public class LogChallengeEventRequest_MISSION_START : GSTypedRequest<LogChallengeEventRequest_MISSION_START, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_MISSION_START() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "MISSION_START");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response as GSData);
		}

		public LogChallengeEventRequest_MISSION_START SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_MISSION_START Set_SHORT_CODE(string value)
		{
			request.AddString("SHORT_CODE", value);
			return this;
		}

		public LogChallengeEventRequest_MISSION_START Set_CREW_ID(string value)
		{
			request.AddString("CREW_ID", value);
			return this;
		}
	}

	/// <summary>
	/// All three attributes are numbers, so each one is written with AddNumber.
	/// </summary>
	public class LogEventRequest_TEST_DIFF : GSTypedRequest<LogEventRequest_TEST_DIFF, LogEventResponse>
	{
		public LogEventRequest_TEST_DIFF() : base("LogEventRequest")
		{
			request.AddString("eventKey", "TEST_DIFF");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		public LogEventRequest_TEST_DIFF Set_SPEED_LVL(long value)
		{
			request.AddNumber("SPEED_LVL", value);
			return this;
		}

		public LogEventRequest_TEST_DIFF Set_ARN_MIN(long value)
		{
			request.AddNumber("ARN_MIN", value);
			return this;
		}

		public LogEventRequest_TEST_DIFF Set_ARN_MAX(long value)
		{
			request.AddNumber("ARN_MAX", value);
			return this;
		}
	}

	/// <summary>
	/// The challenge twin of TEST_DIFF, with the same three numeric keys.
	/// </summary>
	public class LogChallengeEventRequest_TEST_DIFF : GSTypedRequest<LogChallengeEventRequest_TEST_DIFF, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_TEST_DIFF() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "TEST_DIFF");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response as GSData);
		}

		public LogChallengeEventRequest_TEST_DIFF SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_TEST_DIFF Set_SPEED_LVL(long value)
		{
			request.AddNumber("SPEED_LVL", value);
			return this;
		}

		public LogChallengeEventRequest_TEST_DIFF Set_ARN_MIN(long value)
		{
			request.AddNumber("ARN_MIN", value);
			return this;
		}

		public LogChallengeEventRequest_TEST_DIFF Set_ARN_MAX(long value)
		{
			request.AddNumber("ARN_MAX", value);
			return this;
		}
	}

	/// <summary>
	/// Three numeric attributes, RARITY, CREW_LEVEL and MISS_LEVEL, each written as a long.
	/// </summary>
	public class LogEventRequest_LOOT_TEST : GSTypedRequest<LogEventRequest_LOOT_TEST, LogEventResponse>
	{
		public LogEventRequest_LOOT_TEST() : base("LogEventRequest")
		{
			request.AddString("eventKey", "LOOT_TEST");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		public LogEventRequest_LOOT_TEST Set_RARITY(long value)
		{
			request.AddNumber("RARITY", value);
			return this;
		}

		public LogEventRequest_LOOT_TEST Set_CREW_LEVEL(long value)
		{
			request.AddNumber("CREW_LEVEL", value);
			return this;
		}

		public LogEventRequest_LOOT_TEST Set_MISS_LEVEL(long value)
		{
			request.AddNumber("MISS_LEVEL", value);
			return this;
		}
	}

	/// <summary>
	/// The challenge twin of LOOT_TEST.
	/// </summary>
	public class LogChallengeEventRequest_LOOT_TEST : GSTypedRequest<LogChallengeEventRequest_LOOT_TEST, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_LOOT_TEST() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "LOOT_TEST");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response as GSData);
		}

		public LogChallengeEventRequest_LOOT_TEST SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_LOOT_TEST Set_RARITY(long value)
		{
			request.AddNumber("RARITY", value);
			return this;
		}

		public LogChallengeEventRequest_LOOT_TEST Set_CREW_LEVEL(long value)
		{
			request.AddNumber("CREW_LEVEL", value);
			return this;
		}

		public LogChallengeEventRequest_LOOT_TEST Set_MISS_LEVEL(long value)
		{
			request.AddNumber("MISS_LEVEL", value);
			return this;
		}
	}

	/// <summary>
	/// Carries one string attribute, LANG.
	/// </summary>
	public class LogEventRequest_TRANSLATIONS : GSTypedRequest<LogEventRequest_TRANSLATIONS, LogEventResponse>
	{
		public LogEventRequest_TRANSLATIONS() : base("LogEventRequest")
		{
			request.AddString("eventKey", "TRANSLATIONS");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		public LogEventRequest_TRANSLATIONS Set_LANG(string value)
		{
			request.AddString("LANG", value);
			return this;
		}
	}

	/// <summary>
	/// The challenge twin of TRANSLATIONS: LANG plus the optional challenge instance id.
	/// </summary>
	public class LogChallengeEventRequest_TRANSLATIONS : GSTypedRequest<LogChallengeEventRequest_TRANSLATIONS, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_TRANSLATIONS() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "TRANSLATIONS");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response as GSData);
		}

		public LogChallengeEventRequest_TRANSLATIONS SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_TRANSLATIONS Set_LANG(string value)
		{
			// Same key and type as the plain class's Set_LANG, so either kind sends LANG
			// identically.
			request.AddString("LANG", value);
			return this;
		}
	}
}
