// Stand-in for the GameSparks SDK's request classes that the game (and its friend-challenge code)
// sends, written from the callers: each setter adds one field of the JSON request.
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;

namespace GameSparks.Api.Requests
{
    /// <summary>
    /// Only string and long attributes can be set in this stub; the SDK's LogEventRequest also
    /// takes other attribute value types, such as a GSData object.
    /// </summary>
    public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
    {
        public LogEventRequest() : base("LogEventRequest") { }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new LogEventResponse(response); }
        public LogEventRequest SetEventKey(string eventKey) { request.AddString("eventKey", eventKey); return this; }
        public LogEventRequest SetEventAttribute(string key, string value) { request.AddString(key, value); return this; }
        public LogEventRequest SetEventAttribute(string key, long value) { request.AddNumber(key, value); return this; }
    }

    public class LogChallengeEventRequest : GSTypedRequest<LogChallengeEventRequest, LogChallengeEventResponse>
    {
        public LogChallengeEventRequest() : base("LogChallengeEventRequest") { }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new LogChallengeEventResponse(response); }
        public LogChallengeEventRequest SetEventKey(string eventKey) { request.AddString("eventKey", eventKey); return this; }
        public LogChallengeEventRequest SetChallengeInstanceId(string challengeInstanceId) { request.AddString("challengeInstanceId", challengeInstanceId); return this; }
        public LogChallengeEventRequest SetEventAttribute(string key, string value) { request.AddString(key, value); return this; }
    }

    // Signs in with this device's id (SystemInfo.deviceUniqueIdentifier, the DEVICE_ID setting).
    public class DeviceAuthenticationRequest : GSTypedRequest<DeviceAuthenticationRequest, AuthenticationResponse>
    {
        public DeviceAuthenticationRequest() : base("DeviceAuthenticationRequest")
        {
            request.AddString("deviceId", SystemInfo.deviceUniqueIdentifier);
        }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new AuthenticationResponse(response); }
    }

    public class FacebookConnectRequest : GSTypedRequest<FacebookConnectRequest, AuthenticationResponse>
    {
        public FacebookConnectRequest() : base("FacebookConnectRequest") { }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new AuthenticationResponse(response); }
        public FacebookConnectRequest SetAccessToken(string accessToken) { request.AddString("accessToken", accessToken); return this; }
        public FacebookConnectRequest SetSyncDisplayName(bool syncDisplayName) { request.AddBoolean("syncDisplayName", syncDisplayName); return this; }
    }

    public class ChangeUserDetailsRequest : GSTypedRequest<ChangeUserDetailsRequest, ChangeUserDetailsResponse>
    {
        public ChangeUserDetailsRequest() : base("ChangeUserDetailsRequest") { }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new ChangeUserDetailsResponse(response); }
        public ChangeUserDetailsRequest SetDisplayName(string displayName) { request.AddString("displayName", displayName); return this; }
    }

    public class AccountDetailsRequest : GSTypedRequest<AccountDetailsRequest, AccountDetailsResponse>
    {
        public AccountDetailsRequest() : base("AccountDetailsRequest") { }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new AccountDetailsResponse(response); }
    }

    public class BuyVirtualGoodsRequest : GSTypedRequest<BuyVirtualGoodsRequest, BuyVirtualGoodResponse>
    {
        public BuyVirtualGoodsRequest() : base("BuyVirtualGoodsRequest") { }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new BuyVirtualGoodResponse(response); }
        public BuyVirtualGoodsRequest SetCurrencyType(long currencyType) { request.AddNumber("currencyType", currencyType); return this; }
        public BuyVirtualGoodsRequest SetQuantity(long quantity) { request.AddNumber("quantity", quantity); return this; }
        public BuyVirtualGoodsRequest SetShortCode(string shortCode) { request.AddString("shortCode", shortCode); return this; }
    }

    public class GooglePlayBuyGoodsRequest : GSTypedRequest<GooglePlayBuyGoodsRequest, BuyVirtualGoodResponse>
    {
        public GooglePlayBuyGoodsRequest() : base("GooglePlayBuyGoodsRequest") { }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new BuyVirtualGoodResponse(response); }
        public GooglePlayBuyGoodsRequest SetSignature(string signature) { request.AddString("signature", signature); return this; }
        public GooglePlayBuyGoodsRequest SetSignedData(string signedData) { request.AddString("signedData", signedData); return this; }
    }

    public class PushRegistrationRequest : GSTypedRequest<PushRegistrationRequest, PushRegistrationResponse>
    {
        public PushRegistrationRequest() : base("PushRegistrationRequest") { }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new PushRegistrationResponse(response); }
        public PushRegistrationRequest SetPushId(string pushId) { request.AddString("pushId", pushId); return this; }
    }

    public class MatchmakingRequest : GSTypedRequest<MatchmakingRequest, MatchmakingResponse>
    {
        public MatchmakingRequest() : base("MatchmakingRequest") { }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new MatchmakingResponse(response); }
        public MatchmakingRequest SetMatchShortCode(string matchShortCode) { request.AddString("matchShortCode", matchShortCode); return this; }
        public MatchmakingRequest SetMatchGroup(string matchGroup) { request.AddString("matchGroup", matchGroup); return this; }
        public MatchmakingRequest SetSkill(long skill) { request.AddNumber("skill", skill); return this; }
        public MatchmakingRequest SetAction(string action) { request.AddString("action", action); return this; }
    }

    public class AroundMeLeaderboardRequest : GSTypedRequest<AroundMeLeaderboardRequest, AroundMeLeaderboardResponse>
    {
        public AroundMeLeaderboardRequest() : base("AroundMeLeaderboardRequest") { }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new AroundMeLeaderboardResponse(response); }
        public AroundMeLeaderboardRequest SetLeaderboardShortCode(string leaderboardShortCode) { request.AddString("leaderboardShortCode", leaderboardShortCode); return this; }
        public AroundMeLeaderboardRequest SetEntryCount(long entryCount) { request.AddNumber("entryCount", entryCount); return this; }
    }

    public class ListGameFriendsRequest : GSTypedRequest<ListGameFriendsRequest, ListGameFriendsResponse>
    {
        public ListGameFriendsRequest() : base("ListGameFriendsRequest") { }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new ListGameFriendsResponse(response); }
    }

    // Friend challenges: the requests the friend-challenge code sends.
    public class ListChallengeRequest : GSTypedRequest<ListChallengeRequest, ListChallengeResponse>
    {
        public ListChallengeRequest() : base("ListChallengeRequest") { }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new ListChallengeResponse(response); }
        public ListChallengeRequest SetState(string state) { request.AddString("state", state); return this; }
    }

    public class AcceptChallengeRequest : GSTypedRequest<AcceptChallengeRequest, AcceptChallengeResponse>
    {
        public AcceptChallengeRequest() : base("AcceptChallengeRequest") { }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new AcceptChallengeResponse(response); }
        public AcceptChallengeRequest SetChallengeInstanceId(string challengeInstanceId) { request.AddString("challengeInstanceId", challengeInstanceId); return this; }
    }

    public class DeclineChallengeRequest : GSTypedRequest<DeclineChallengeRequest, DeclineChallengeResponse>
    {
        public DeclineChallengeRequest() : base("DeclineChallengeRequest") { }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new DeclineChallengeResponse(response); }
        public DeclineChallengeRequest SetChallengeInstanceId(string challengeInstanceId) { request.AddString("challengeInstanceId", challengeInstanceId); return this; }
    }

    public class WithdrawChallengeRequest : GSTypedRequest<WithdrawChallengeRequest, WithdrawChallengeResponse>
    {
        public WithdrawChallengeRequest() : base("WithdrawChallengeRequest") { }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new WithdrawChallengeResponse(response); }
        public WithdrawChallengeRequest SetChallengeInstanceId(string challengeInstanceId) { request.AddString("challengeInstanceId", challengeInstanceId); return this; }
    }
}
