// GameSparks stand-in (client replacement): the GameSparks.Api.Requests classes src sends, written
// from their callers in src (ServiceHelper, AuthService, LeaderboardService, StoreService, PauseScreen).
// Each setter writes one key of the request object and returns the request for chaining.
using System.Collections.Generic;
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests
{
    public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
    {
        public LogEventRequest() : base("LogEventRequest")
        {
        }

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogEventResponse(response);
        }

        public LogEventRequest SetEventKey(string eventKey)
        {
            request.AddString("eventKey", eventKey);
            return this;
        }

        /// <summary>Adds an event attribute at the top level of the request.</summary>
        public LogEventRequest SetEventAttribute(string key, string value)
        {
            request.AddString(key, value);
            return this;
        }

        /// <summary>Adds an event attribute at the top level of the request.</summary>
        public LogEventRequest SetEventAttribute(string key, int value)
        {
            request.AddNumber(key, value);
            return this;
        }

        /// <summary>Adds an event attribute at the top level of the request.</summary>
        public LogEventRequest SetEventAttribute(string key, long value)
        {
            request.AddNumber(key, value);
            return this;
        }

        /// <summary>Adds an event attribute at the top level of the request.</summary>
        public LogEventRequest SetEventAttribute(string key, GSData value)
        {
            request.AddObject(key, value);
            return this;
        }

        /// <summary>Adds an event attribute at the top level of the request.</summary>
        public LogEventRequest SetEventAttribute(string key, List<int> value)
        {
            request.AddNumberList(key, value);
            return this;
        }

        /// <summary>Adds an event attribute at the top level of the request.</summary>
        public LogEventRequest SetEventAttribute(string key, List<long> value)
        {
            request.AddNumberList(key, value);
            return this;
        }

        /// <summary>Adds an event attribute at the top level of the request.</summary>
        public LogEventRequest SetEventAttribute(string key, List<string> value)
        {
            request.AddStringList(key, value);
            return this;
        }

        /// <summary>Adds an event attribute at the top level of the request.</summary>
        public LogEventRequest SetEventAttribute(string key, List<GSData> value)
        {
            request.AddObjectList(key, value);
            return this;
        }
    }

    public class DeviceAuthenticationRequest : GSTypedRequest<DeviceAuthenticationRequest, AuthenticationResponse>
    {
        public DeviceAuthenticationRequest() : base("DeviceAuthenticationRequest")
        {
        }

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new AuthenticationResponse(response);
        }

        public DeviceAuthenticationRequest SetDisplayName(string displayName)
        {
            request.AddString("displayName", displayName);
            return this;
        }
    }

    public class GooglePlayConnectRequest : GSTypedRequest<GooglePlayConnectRequest, AuthenticationResponse>
    {
        public GooglePlayConnectRequest() : base("GooglePlayConnectRequest")
        {
        }

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new AuthenticationResponse(response);
        }

        public GooglePlayConnectRequest SetCode(string code)
        {
            request.AddString("code", code);
            return this;
        }

        public GooglePlayConnectRequest SetRedirectUri(string redirectUri)
        {
            request.AddString("redirectUri", redirectUri);
            return this;
        }

        public GooglePlayConnectRequest SetDoNotLinkToCurrentPlayer(bool doNotLinkToCurrentPlayer)
        {
            request.AddBoolean("doNotLinkToCurrentPlayer", doNotLinkToCurrentPlayer);
            return this;
        }

        public GooglePlayConnectRequest SetSwitchIfPossible(bool switchIfPossible)
        {
            request.AddBoolean("switchIfPossible", switchIfPossible);
            return this;
        }

        public GooglePlayConnectRequest SetErrorOnSwitch(bool errorOnSwitch)
        {
            request.AddBoolean("errorOnSwitch", errorOnSwitch);
            return this;
        }

        public GooglePlayConnectRequest SetSyncDisplayName(bool syncDisplayName)
        {
            request.AddBoolean("syncDisplayName", syncDisplayName);
            return this;
        }

        public GooglePlayConnectRequest SetDisplayName(string displayName)
        {
            request.AddString("displayName", displayName);
            return this;
        }
    }

    public class FacebookConnectRequest : GSTypedRequest<FacebookConnectRequest, AuthenticationResponse>
    {
        public FacebookConnectRequest() : base("FacebookConnectRequest")
        {
        }

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new AuthenticationResponse(response);
        }

        public FacebookConnectRequest SetAccessToken(string accessToken)
        {
            request.AddString("accessToken", accessToken);
            return this;
        }

        public FacebookConnectRequest SetDoNotLinkToCurrentPlayer(bool doNotLinkToCurrentPlayer)
        {
            request.AddBoolean("doNotLinkToCurrentPlayer", doNotLinkToCurrentPlayer);
            return this;
        }

        public FacebookConnectRequest SetSwitchIfPossible(bool switchIfPossible)
        {
            request.AddBoolean("switchIfPossible", switchIfPossible);
            return this;
        }

        public FacebookConnectRequest SetErrorOnSwitch(bool errorOnSwitch)
        {
            request.AddBoolean("errorOnSwitch", errorOnSwitch);
            return this;
        }
    }

    public class AccountDetailsRequest : GSTypedRequest<AccountDetailsRequest, AccountDetailsResponse>
    {
        public AccountDetailsRequest() : base("AccountDetailsRequest")
        {
        }

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new AccountDetailsResponse(response);
        }
    }

    public class ChangeUserDetailsRequest : GSTypedRequest<ChangeUserDetailsRequest, ChangeUserDetailsResponse>
    {
        public ChangeUserDetailsRequest() : base("ChangeUserDetailsRequest")
        {
        }

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new ChangeUserDetailsResponse(response);
        }

        public ChangeUserDetailsRequest SetDisplayName(string displayName)
        {
            request.AddString("displayName", displayName);
            return this;
        }
    }

    public class SocialDisconnectRequest : GSTypedRequest<SocialDisconnectRequest, SocialDisconnectResponse>
    {
        public SocialDisconnectRequest() : base("SocialDisconnectRequest")
        {
        }

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new SocialDisconnectResponse(response);
        }

        public SocialDisconnectRequest SetSystemId(string systemId)
        {
            request.AddString("systemId", systemId);
            return this;
        }
    }

    public class ListVirtualGoodsRequest : GSTypedRequest<ListVirtualGoodsRequest, ListVirtualGoodsResponse>
    {
        public ListVirtualGoodsRequest() : base("ListVirtualGoodsRequest")
        {
        }

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new ListVirtualGoodsResponse(response);
        }

        public ListVirtualGoodsRequest SetIncludeDisabled(bool includeDisabled)
        {
            request.AddBoolean("includeDisabled", includeDisabled);
            return this;
        }
    }

    public class BuyVirtualGoodsRequest : GSTypedRequest<BuyVirtualGoodsRequest, BuyVirtualGoodResponse>
    {
        public BuyVirtualGoodsRequest() : base("BuyVirtualGoodsRequest")
        {
        }

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new BuyVirtualGoodResponse(response);
        }

        public BuyVirtualGoodsRequest SetShortCode(string shortCode)
        {
            request.AddString("shortCode", shortCode);
            return this;
        }

        public BuyVirtualGoodsRequest SetCurrencyType(long currencyType)
        {
            request.AddNumber("currencyType", currencyType);
            return this;
        }

        public BuyVirtualGoodsRequest SetQuantity(long quantity)
        {
            request.AddNumber("quantity", quantity);
            return this;
        }
    }

    public class GooglePlayBuyGoodsRequest : GSTypedRequest<GooglePlayBuyGoodsRequest, BuyVirtualGoodResponse>
    {
        public GooglePlayBuyGoodsRequest() : base("GooglePlayBuyGoodsRequest")
        {
        }

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new BuyVirtualGoodResponse(response);
        }

        public GooglePlayBuyGoodsRequest SetSignedData(string signedData)
        {
            request.AddString("signedData", signedData);
            return this;
        }

        public GooglePlayBuyGoodsRequest SetSignature(string signature)
        {
            request.AddString("signature", signature);
            return this;
        }
    }

    public class ConsumeVirtualGoodRequest : GSTypedRequest<ConsumeVirtualGoodRequest, ConsumeVirtualGoodResponse>
    {
        public ConsumeVirtualGoodRequest() : base("ConsumeVirtualGoodRequest")
        {
        }

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new ConsumeVirtualGoodResponse(response);
        }

        public ConsumeVirtualGoodRequest SetShortCode(string shortCode)
        {
            request.AddString("shortCode", shortCode);
            return this;
        }

        public ConsumeVirtualGoodRequest SetQuantity(long quantity)
        {
            request.AddNumber("quantity", quantity);
            return this;
        }
    }

    public class GetPropertyRequest : GSTypedRequest<GetPropertyRequest, GetPropertyResponse>
    {
        public GetPropertyRequest() : base("GetPropertyRequest")
        {
        }

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new GetPropertyResponse(response);
        }

        public GetPropertyRequest SetPropertyShortCode(string propertyShortCode)
        {
            request.AddString("propertyShortCode", propertyShortCode);
            return this;
        }
    }

    public class GetPropertySetRequest : GSTypedRequest<GetPropertySetRequest, GetPropertySetResponse>
    {
        public GetPropertySetRequest() : base("GetPropertySetRequest")
        {
        }

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new GetPropertySetResponse(response);
        }

        public GetPropertySetRequest SetPropertySetShortCode(string propertySetShortCode)
        {
            request.AddString("propertySetShortCode", propertySetShortCode);
            return this;
        }
    }

    public class GetDownloadableRequest : GSTypedRequest<GetDownloadableRequest, GetDownloadableResponse>
    {
        public GetDownloadableRequest() : base("GetDownloadableRequest")
        {
        }

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new GetDownloadableResponse(response);
        }

        public GetDownloadableRequest SetShortCode(string shortCode)
        {
            request.AddString("shortCode", shortCode);
            return this;
        }
    }

    public class GetUploadUrlRequest : GSTypedRequest<GetUploadUrlRequest, GetUploadUrlResponse>
    {
        public GetUploadUrlRequest() : base("GetUploadUrlRequest")
        {
        }

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new GetUploadUrlResponse(response);
        }
    }

    public class GetUploadedRequest : GSTypedRequest<GetUploadedRequest, GetUploadedResponse>
    {
        public GetUploadedRequest() : base("GetUploadedRequest")
        {
        }

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new GetUploadedResponse(response);
        }

        public GetUploadedRequest SetUploadId(string uploadId)
        {
            request.AddString("uploadId", uploadId);
            return this;
        }
    }

    public class ListGameFriendsRequest : GSTypedRequest<ListGameFriendsRequest, ListGameFriendsResponse>
    {
        public ListGameFriendsRequest() : base("ListGameFriendsRequest")
        {
        }

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new ListGameFriendsResponse(response);
        }
    }

    public class ListInviteFriendsRequest : GSTypedRequest<ListInviteFriendsRequest, ListInviteFriendsResponse>
    {
        public ListInviteFriendsRequest() : base("ListInviteFriendsRequest")
        {
        }

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new ListInviteFriendsResponse(response);
        }
    }

    public class LeaderboardDataRequest : GSTypedRequest<LeaderboardDataRequest, LeaderboardDataResponse>
    {
        public LeaderboardDataRequest() : base("LeaderboardDataRequest")
        {
        }

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LeaderboardDataResponse(response);
        }

        public LeaderboardDataRequest SetLeaderboardShortCode(string leaderboardShortCode)
        {
            request.AddString("leaderboardShortCode", leaderboardShortCode);
            return this;
        }

        public LeaderboardDataRequest SetEntryCount(long entryCount)
        {
            request.AddNumber("entryCount", entryCount);
            return this;
        }
    }

    public class SocialLeaderboardDataRequest : GSTypedRequest<SocialLeaderboardDataRequest, LeaderboardDataResponse>
    {
        public SocialLeaderboardDataRequest() : base("SocialLeaderboardDataRequest")
        {
        }

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LeaderboardDataResponse(response);
        }

        public SocialLeaderboardDataRequest SetLeaderboardShortCode(string leaderboardShortCode)
        {
            request.AddString("leaderboardShortCode", leaderboardShortCode);
            return this;
        }

        public SocialLeaderboardDataRequest SetSocial(bool social)
        {
            request.AddBoolean("social", social);
            return this;
        }

        public SocialLeaderboardDataRequest SetEntryCount(long entryCount)
        {
            request.AddNumber("entryCount", entryCount);
            return this;
        }

        public SocialLeaderboardDataRequest SetIncludeFirst(long includeFirst)
        {
            request.AddNumber("includeFirst", includeFirst);
            return this;
        }
    }

    public class AroundMeLeaderboardRequest : GSTypedRequest<AroundMeLeaderboardRequest, AroundMeLeaderboardResponse>
    {
        public AroundMeLeaderboardRequest() : base("AroundMeLeaderboardRequest")
        {
        }

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new AroundMeLeaderboardResponse(response);
        }

        public AroundMeLeaderboardRequest SetLeaderboardShortCode(string leaderboardShortCode)
        {
            request.AddString("leaderboardShortCode", leaderboardShortCode);
            return this;
        }

        public AroundMeLeaderboardRequest SetEntryCount(long entryCount)
        {
            request.AddNumber("entryCount", entryCount);
            return this;
        }

        public AroundMeLeaderboardRequest SetIncludeFirst(long includeFirst)
        {
            request.AddNumber("includeFirst", includeFirst);
            return this;
        }
    }

    public class PushRegistrationRequest : GSTypedRequest<PushRegistrationRequest, PushRegistrationResponse>
    {
        public PushRegistrationRequest() : base("PushRegistrationRequest")
        {
        }

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new PushRegistrationResponse(response);
        }

        public PushRegistrationRequest SetDeviceOS(string deviceOS)
        {
            request.AddString("deviceOS", deviceOS);
            return this;
        }

        public PushRegistrationRequest SetPushId(string pushId)
        {
            request.AddString("pushId", pushId);
            return this;
        }
    }
}
