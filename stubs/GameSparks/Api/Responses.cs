// GameSparks stand-in (client replacement): the GameSparks.Api.Responses classes src reads, written
// from their callers in src (ServiceHelper, the services, ServiceErrorManager, IAPManager and the
// generated Responses.cs). Each one reads its fields from the answer object.
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
    public class LogEventResponse : GSTypedResponse
    {
        public LogEventResponse(GSData data) : base(data)
        {
        }
    }

    public class LogChallengeEventResponse : GSTypedResponse
    {
        public LogChallengeEventResponse(GSData data) : base(data)
        {
        }
    }

    public class AuthenticationResponse : GSTypedResponse
    {
        public AuthenticationResponse(GSData data) : base(data)
        {
        }

        public string DisplayName => response.GetString("displayName");
        public bool? NewPlayer => response.GetBoolean("newPlayer");
        public string UserId => response.GetString("userId");

        /// <summary>The player the account would switch to (null when absent).</summary>
        public _Player SwitchSummary
        {
            get
            {
                GSData data = response.GetGSData("switchSummary");
                return data == null ? null : new _Player(data);
            }
        }

        public class _Player : GSTypedResponse
        {
            public _Player(GSData data) : base(data)
            {
            }

            public string DisplayName => response.GetString("displayName");
        }
    }

    public class AccountDetailsResponse : GSTypedResponse
    {
        public AccountDetailsResponse(GSData data) : base(data)
        {
        }

        public GSData VirtualGoods => response.GetGSData("virtualGoods");
        public GSData ExternalIds => response.GetGSData("externalIds");
    }

    public class ChangeUserDetailsResponse : GSTypedResponse
    {
        public ChangeUserDetailsResponse(GSData data) : base(data)
        {
        }
    }

    public class SocialDisconnectResponse : GSTypedResponse
    {
        public SocialDisconnectResponse(GSData data) : base(data)
        {
        }
    }

    public class PushRegistrationResponse : GSTypedResponse
    {
        public PushRegistrationResponse(GSData data) : base(data)
        {
        }
    }

    public class ListVirtualGoodsResponse : GSTypedResponse
    {
        public ListVirtualGoodsResponse(GSData data) : base(data)
        {
        }

        public GSEnumerable<_VirtualGood> VirtualGoods =>
            new GSEnumerable<_VirtualGood>(response.GetObjectList("virtualGoods"), (data) => new _VirtualGood(data));

        public class _VirtualGood : GSTypedResponse
        {
            public _VirtualGood(GSData data) : base(data)
            {
            }

            public string ShortCode => response.GetString("shortCode");
            public string Name => response.GetString("name");
            public string Description => response.GetString("description");
            public string Tags => response.GetString("tags");
            public long? Currency1Cost => response.GetLong("currency1Cost");
            public long? Currency2Cost => response.GetLong("currency2Cost");
            public long? Currency3Cost => response.GetLong("currency3Cost");
            public long? Currency4Cost => response.GetLong("currency4Cost");
            public string GooglePlayProductId => response.GetString("googlePlayProductId");
            public string IosAppStoreProductId => response.GetString("iosAppStoreProductId");

            public GSEnumerable<_BundledGood> BundledGoods =>
                new GSEnumerable<_BundledGood>(response.GetObjectList("bundledGoods"), (data) => new _BundledGood(data));
        }

        public class _BundledGood : GSTypedResponse
        {
            public _BundledGood(GSData data) : base(data)
            {
            }

            public string ShortCode => response.GetString("shortCode");
            public int? Qty => response.GetInt("qty");
        }
    }

    public class BuyVirtualGoodResponse : GSTypedResponse
    {
        public BuyVirtualGoodResponse(GSData data) : base(data)
        {
        }

        public GSEnumerable<_Boughtitem> BoughtItems =>
            new GSEnumerable<_Boughtitem>(response.GetObjectList("boughtItems"), (data) => new _Boughtitem(data));

        public class _Boughtitem : GSTypedResponse
        {
            public _Boughtitem(GSData data) : base(data)
            {
            }

            public string ShortCode => response.GetString("shortCode");
            public long? Quantity => response.GetLong("quantity");
        }
    }

    public class ConsumeVirtualGoodResponse : GSTypedResponse
    {
        public ConsumeVirtualGoodResponse(GSData data) : base(data)
        {
        }
    }

    public class GetPropertyResponse : GSTypedResponse
    {
        public GetPropertyResponse(GSData data) : base(data)
        {
        }

        public GSData Property => response.GetGSData("property");
    }

    public class GetPropertySetResponse : GSTypedResponse
    {
        public GetPropertySetResponse(GSData data) : base(data)
        {
        }

        public GSData PropertySet => response.GetGSData("propertySet");
    }

    public class GetDownloadableResponse : GSTypedResponse
    {
        public GetDownloadableResponse(GSData data) : base(data)
        {
        }

        public string Url => response.GetString("url");
    }

    public class GetUploadUrlResponse : GSTypedResponse
    {
        public GetUploadUrlResponse(GSData data) : base(data)
        {
        }

        public string Url => response.GetString("url");
    }

    public class GetUploadedResponse : GSTypedResponse
    {
        public GetUploadedResponse(GSData data) : base(data)
        {
        }

        public string Url => response.GetString("url");
        public long? Size => response.GetLong("size");
    }

    public class ListGameFriendsResponse : GSTypedResponse
    {
        public ListGameFriendsResponse(GSData data) : base(data)
        {
        }

        public GSEnumerable<_Player> Friends =>
            new GSEnumerable<_Player>(response.GetObjectList("friends"), (data) => new _Player(data));

        public class _Player : GSTypedResponse
        {
            public _Player(GSData data) : base(data)
            {
            }

            public string DisplayName => response.GetString("displayName");
            public bool? Online => response.GetBoolean("online");
        }
    }

    public class ListInviteFriendsResponse : GSTypedResponse
    {
        public ListInviteFriendsResponse(GSData data) : base(data)
        {
        }

        public GSEnumerable<_InvitableFriend> Friends =>
            new GSEnumerable<_InvitableFriend>(response.GetObjectList("friends"), (data) => new _InvitableFriend(data));

        public class _InvitableFriend : GSTypedResponse
        {
            public _InvitableFriend(GSData data) : base(data)
            {
            }

            public string DisplayName => response.GetString("displayName");
        }
    }

    public class LeaderboardDataResponse : GSTypedResponse
    {
        public LeaderboardDataResponse(GSData data) : base(data)
        {
        }

        public GSEnumerable<_LeaderboardData> Data =>
            new GSEnumerable<_LeaderboardData>(response.GetObjectList("data"), (data) => new _LeaderboardData(data));

        /// <summary>One row of a leaderboard.</summary>
        public class _LeaderboardData : GSTypedResponse
        {
            public _LeaderboardData(GSData data) : base(data)
            {
            }

            public string UserId => response.GetString("userId");
            public string UserName => response.GetString("userName");
            public string Country => response.GetString("country");
            public long? Rank => response.GetLong("rank");

            public long? GetNumberValue(string name)
            {
                return response.GetLong(name);
            }

            public string GetStringValue(string name)
            {
                return response.GetString(name);
            }
        }
    }

    public class AroundMeLeaderboardResponse : GSTypedResponse
    {
        public AroundMeLeaderboardResponse(GSData data) : base(data)
        {
        }

        public GSEnumerable<_LeaderboardData> Data =>
            new GSEnumerable<_LeaderboardData>(response.GetObjectList("data"), (data) => new _LeaderboardData(data));

        /// <summary>One row of a leaderboard around the player (the same row as a plain leaderboard's).</summary>
        public class _LeaderboardData : LeaderboardDataResponse._LeaderboardData
        {
            public _LeaderboardData(GSData data) : base(data)
            {
            }
        }
    }
}
