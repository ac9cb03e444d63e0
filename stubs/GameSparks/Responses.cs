// Stand-in for the GameSparks SDK's response and message classes, written from the fields the game
// reads (see the contract in the reference notes); each property reads one field of the JSON answer.
using System;
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
    public class LogEventResponse : GSTypedResponse { public LogEventResponse(GSData data) : base(data) { } }

    public class LogChallengeEventResponse : GSTypedResponse { public LogChallengeEventResponse(GSData data) : base(data) { } }

    public class AuthenticationResponse : GSTypedResponse
    {
        public AuthenticationResponse(GSData data) : base(data) { }
        public string UserId { get { return response.GetString("userId"); } }
        public string DisplayName { get { return response.GetString("displayName"); } }
    }

    public class ChangeUserDetailsResponse : GSTypedResponse { public ChangeUserDetailsResponse(GSData data) : base(data) { } }

    /// <summary>
    /// Only the display name, currency1, external ids and virtual goods are read in this stub; the
    /// SDK's AccountDetailsResponse also exposes the other currencies, the user id and the
    /// achievements.
    /// </summary>
    public class AccountDetailsResponse : GSTypedResponse
    {
        public AccountDetailsResponse(GSData data) : base(data) { }
        public string DisplayName { get { return response.GetString("displayName"); } }
        public long? Currency1 { get { return response.GetNumber("currency1"); } }
        public GSData ExternalIds { get { return response.GetGSData("externalIds"); } }
        public GSData VirtualGoods { get { return response.GetGSData("virtualGoods"); } }
    }

    public class BuyVirtualGoodResponse : GSTypedResponse { public BuyVirtualGoodResponse(GSData data) : base(data) { } }

    public class PushRegistrationResponse : GSTypedResponse { public PushRegistrationResponse(GSData data) : base(data) { } }

    public class MatchmakingResponse : GSTypedResponse { public MatchmakingResponse(GSData data) : base(data) { } }

    public class LeaderboardDataResponse : GSTypedResponse
    {
        public LeaderboardDataResponse(GSData data) : base(data) { }

        /// <summary>
        /// This entry exposes no fields in this stub, unlike the SDK's leaderboard entry, which
        /// reads the user and the rank.
        /// </summary>
        public class _LeaderboardData : GSTypedResponse
        {
            public _LeaderboardData(GSData data) : base(data) { }
        }
    }

    public class AroundMeLeaderboardResponse : GSTypedResponse
    {
        public AroundMeLeaderboardResponse(GSData data) : base(data) { }

        public GSEnumerable<_LeaderboardData> Data
        {
            get { return new GSEnumerable<_LeaderboardData>(response.GetObjectList("data"), d => new _LeaderboardData(d)); }
        }

        /// <summary>
        /// Only the user's id and name are read in this stub; the SDK's leaderboard entry also
        /// carries the rank.
        /// </summary>
        public class _LeaderboardData : GSTypedResponse
        {
            public _LeaderboardData(GSData data) : base(data) { }
            public string UserId { get { return response.GetString("userId"); } }
            public string UserName { get { return response.GetString("userName"); } }
        }
    }

    public class ListGameFriendsResponse : GSTypedResponse
    {
        public ListGameFriendsResponse(GSData data) : base(data) { }

        public GSEnumerable<_Player> Friends
        {
            get { return new GSEnumerable<_Player>(response.GetObjectList("friends"), d => new _Player(d)); }
        }

        public class _Player : GSTypedResponse
        {
            public _Player(GSData data) : base(data) { }
            public string Id { get { return response.GetString("id"); } }
            public string DisplayName { get { return response.GetString("displayName"); } }
            public GSData ExternalIds { get { return response.GetGSData("externalIds"); } }
        }
    }

    public class ListChallengeResponse : GSTypedResponse
    {
        public ListChallengeResponse(GSData data) : base(data) { }

        public GSEnumerable<_Challenge> ChallengeInstances
        {
            get { return new GSEnumerable<_Challenge>(response.GetObjectList("challengeInstances"), d => new _Challenge(d)); }
        }

        /// <summary>
        /// Only the id, message, wager and challenger are read in this stub; the SDK's challenge
        /// also exposes its state, name and challenged players.
        /// </summary>
        public class _Challenge : GSTypedResponse
        {
            public _Challenge(GSData data) : base(data) { }
            public string ChallengeId { get { return response.GetString("challengeId"); } }
            public string ChallengeMessage { get { return response.GetString("challengeMessage"); } }
            public long? Currency1Wager { get { return response.GetNumber("currency1Wager"); } }
            public _PlayerDetail Challenger
            {
                get { GSData d = response.GetGSData("challenger"); return d == null ? null : new _PlayerDetail(d); }
            }

            /// <summary>
            /// Only the name and external ids are read in this stub; the SDK's player detail also
            /// exposes the player's id.
            /// </summary>
            public class _PlayerDetail : GSTypedResponse
            {
                public _PlayerDetail(GSData data) : base(data) { }
                public string Name { get { return response.GetString("name"); } }
                public GSData ExternalIds { get { return response.GetGSData("externalIds"); } }
            }
        }
    }

    public class AcceptChallengeResponse : GSTypedResponse { public AcceptChallengeResponse(GSData data) : base(data) { } }

    public class DeclineChallengeResponse : GSTypedResponse { public DeclineChallengeResponse(GSData data) : base(data) { } }

    public class WithdrawChallengeResponse : GSTypedResponse { public WithdrawChallengeResponse(GSData data) : base(data) { } }
}

namespace GameSparks.Api.Messages
{
    using GameSparks.Api.Responses;

    // Messages the server pushes; GS builds one per message and calls NotifyListeners on it.
    public class GSMessage : GSTypedResponse
    {
        public static IDictionary<string, Func<GSData, GSMessage>> handlers = new Dictionary<string, Func<GSData, GSMessage>>();

        public GSMessage(GSData data) : base(data) { }

        public virtual void NotifyListeners() { }
    }

    public class ScriptMessage : GSMessage
    {
        public static Action<ScriptMessage> Listener;
        public ScriptMessage(GSData data) : base(data) { }
        public string ExtCode { get { return response.GetString("extCode"); } }
        public override void NotifyListeners() { if (Listener != null) Listener(this); }
    }

    public class MatchFoundMessage : GSMessage
    {
        public static Action<MatchFoundMessage> Listener;
        public MatchFoundMessage(GSData data) : base(data) { }
        public string MatchId { get { return response.GetString("matchId"); } }
        public GSEnumerable<_Participant> Participants
        {
            get { return new GSEnumerable<_Participant>(response.GetObjectList("participants"), d => new _Participant(d)); }
        }
        public override void NotifyListeners() { if (Listener != null) Listener(this); }

        public class _Participant : GSTypedResponse
        {
            public _Participant(GSData data) : base(data) { }
            public string Id { get { return response.GetString("id"); } }
            public string DisplayName { get { return response.GetString("displayName"); } }
            public GSData ExternalIds { get { return response.GetGSData("externalIds"); } }
        }
    }

    public class MatchNotFoundMessage : GSMessage
    {
        public static Action<MatchNotFoundMessage> Listener;
        public MatchNotFoundMessage(GSData data) : base(data) { }
        public override void NotifyListeners() { if (Listener != null) Listener(this); }
    }

    public class ChallengeIssuedMessage : GSMessage
    {
        public static Action<ChallengeIssuedMessage> Listener;
        public ChallengeIssuedMessage(GSData data) : base(data) { }
        public ListChallengeResponse._Challenge Challenge
        {
            get { GSData d = response.GetGSData("challenge"); return d == null ? null : new ListChallengeResponse._Challenge(d); }
        }
        public override void NotifyListeners() { if (Listener != null) Listener(this); }
    }}
