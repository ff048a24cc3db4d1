/*
 * Builds typed queries for the leaderboard whose short code is LB_e01m12. Both request classes
 * write that short code into their payload when constructed. Callers then add optional fields
 * through chainable setters, and BuildResponse wraps the raw reply in the matching LB_e01m12
 * response type. The data request has setters for a challenge instance id and an offset, which the
 * around-me request lacks. Every other setter is the same in both classes, with the same key and
 * value type.
 */
using System.Collections.Generic;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
    /// <summary>
    /// Queries the LB_e01m12 leaderboard as a data request. Its result is read through
    /// LeaderboardDataResponse_LB_e01m12, whose entries expose that board's extra column.
    /// </summary>
    public class LeaderboardDataRequest_LB_e01m12 : GSTypedRequest<LeaderboardDataRequest_LB_e01m12, LeaderboardDataResponse_LB_e01m12>
	{
		public LeaderboardDataRequest_LB_e01m12() : base("LeaderboardDataRequest")
		{
			// This is set in the constructor, so every instance carries the short code before any
			// setter runs. No setter in this class writes this key again.
			request.AddString("leaderboardShortCode", "LB_e01m12");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// Returns the LB_e01m12 subclass, so callers get the First, Data and Last entry lists
			// typed for this leaderboard instead of the generic ones.
			return new LeaderboardDataResponse_LB_e01m12(response);
		}
		
		public LeaderboardDataRequest_LB_e01m12 SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			// Returning this lets calls chain. For example, new
			// LeaderboardDataRequest_LB_e01m12().SetEntryCount(10).SetOffset(20) leaves a payload
			// holding leaderboardShortCode, entryCount 10 and offset 20.
			return this;
		}
		public LeaderboardDataRequest_LB_e01m12 SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		public LeaderboardDataRequest_LB_e01m12 SetFriendIds(List<string> friendIds)
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		public LeaderboardDataRequest_LB_e01m12 SetIncludeFirst(long includeFirst)
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		public LeaderboardDataRequest_LB_e01m12 SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		public LeaderboardDataRequest_LB_e01m12 SetOffset(long offset)
		{
			// Only this class has an offset setter; the around-me request has no way to add this
			// key.
			request.AddNumber("offset", offset);
			return this;
		}
		public LeaderboardDataRequest_LB_e01m12 SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}
		public LeaderboardDataRequest_LB_e01m12 SetTeamIds(List<string> teamIds)
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		public LeaderboardDataRequest_LB_e01m12 SetTeamTypes(List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
	}

	/// <summary>
	/// The around-me query for the same leaderboard. It has neither an offset setter nor a
	/// challenge instance id setter.
	/// </summary>
	public class AroundMeLeaderboardRequest_LB_e01m12 : GSTypedRequest<AroundMeLeaderboardRequest_LB_e01m12, AroundMeLeaderboardResponse_LB_e01m12>
	{
		public AroundMeLeaderboardRequest_LB_e01m12() : base("AroundMeLeaderboardRequest")
		{
			// Uses the same preset as the data request, so both classes always name the same
			// board.
			request.AddString("leaderboardShortCode", "LB_e01m12");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// Wraps the reply in the around-me subclass that has the same typed entry lists.
			return new AroundMeLeaderboardResponse_LB_e01m12(response);
		}
		
		public AroundMeLeaderboardRequest_LB_e01m12 SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		public AroundMeLeaderboardRequest_LB_e01m12 SetFriendIds(List<string> friendIds)
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		public AroundMeLeaderboardRequest_LB_e01m12 SetIncludeFirst(long includeFirst)
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		public AroundMeLeaderboardRequest_LB_e01m12 SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		public AroundMeLeaderboardRequest_LB_e01m12 SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}
		public AroundMeLeaderboardRequest_LB_e01m12 SetTeamIds(List<string> teamIds)
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		public AroundMeLeaderboardRequest_LB_e01m12 SetTeamTypes(List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
	}
}
