/*
 * Adds typed views over leaderboard replies for LB_e01m12. The entry class exposes one extra field
 * read from each row. Both response classes wrap the reply's data, first and last object lists so
 * that every element becomes that entry type. Each getter builds a new GSEnumerable on every
 * access rather than caching one.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Responses{
	public class _LeaderboardEntry_LB_e01m12 : LeaderboardDataResponse._LeaderboardData
	{
		public _LeaderboardEntry_LB_e01m12 (GSData data) : base(data){}
		public string MIN_FINISH_TIME{
			// Reads the key MIN-FINISH_TIME, which has a hyphen where the property name has an
			// underscore. The value comes back as a string, not a number.
			get { return response.GetString("MIN-FINISH_TIME"); }
		}
}
	public class LeaderboardDataResponse_LB_e01m12 : LeaderboardDataResponse {
		
		public LeaderboardDataResponse_LB_e01m12 (GSData data) : base(data)
		{
		}

		public GSEnumerable<_LeaderboardEntry_LB_e01m12> Data_LB_e01m12{
			// Each object in the reply's data list goes through the lambda, which wraps it as an
			// LB_e01m12 entry so that MIN_FINISH_TIME can be read. First and Last below do the
			// same for their own lists.
			get { return new GSEnumerable<_LeaderboardEntry_LB_e01m12>(response.GetObjectList("data"), (data) => { return new _LeaderboardEntry_LB_e01m12(data); }); }
		}
		public GSEnumerable<_LeaderboardEntry_LB_e01m12> First_LB_e01m12{
			get { return new GSEnumerable<_LeaderboardEntry_LB_e01m12>(response.GetObjectList("first"), (data) => { return new _LeaderboardEntry_LB_e01m12(data); }); }
		}
		public GSEnumerable<_LeaderboardEntry_LB_e01m12> Last_LB_e01m12{
			get { return new GSEnumerable<_LeaderboardEntry_LB_e01m12>(response.GetObjectList("last"), (data) => { return new _LeaderboardEntry_LB_e01m12(data); }); }
		}
	}

	/// <summary>
	/// Around-me reply for LB_e01m12 whose data, first and last lists are wrapped as
	/// _LeaderboardEntry_LB_e01m12, like LeaderboardDataResponse_LB_e01m12.
	/// </summary>
	public class AroundMeLeaderboardResponse_LB_e01m12 : AroundMeLeaderboardResponse {
		
		/// <summary>
		/// Only passes the reply to the base class; all reading happens in the getters below.
		/// </summary>
		public AroundMeLeaderboardResponse_LB_e01m12 (GSData data) : base(data)
		{
		}

		public GSEnumerable<_LeaderboardEntry_LB_e01m12> Data_LB_e01m12{
			// The rows around the player, each wrapped lazily through the lambda.
			get { return new GSEnumerable<_LeaderboardEntry_LB_e01m12>(response.GetObjectList("data"), (data) => { return new _LeaderboardEntry_LB_e01m12(data); }); }
		}
		public GSEnumerable<_LeaderboardEntry_LB_e01m12> First_LB_e01m12{
			// Same wrapping as Data_LB_e01m12, applied to the reply's first list.
			get { return new GSEnumerable<_LeaderboardEntry_LB_e01m12>(response.GetObjectList("first"), (data) => { return new _LeaderboardEntry_LB_e01m12(data); }); }
		}
		public GSEnumerable<_LeaderboardEntry_LB_e01m12> Last_LB_e01m12{
			// Same wrapping again, applied to the reply's last list.
			get { return new GSEnumerable<_LeaderboardEntry_LB_e01m12>(response.GetObjectList("last"), (data) => { return new _LeaderboardEntry_LB_e01m12(data); }); }
		}
	}

}
