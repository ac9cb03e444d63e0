/*
 * Typed request builders for a game-backend client. Each constructor names the server request type
 * and fixes an event key or leaderboard short code. Optional setters add more fields to the
 * inherited request object and return the builder for chaining. BuildResponse wraps the raw reply
 * in the matching response class. LogEvent builders produce LogEventResponse, while
 * LogChallengeEvent builders also accept a challenge instance id and produce
 * LogChallengeEventResponse.
 */
using System.Collections.Generic;
using GameSparks.Api;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests {

    /// <summary>
    /// The eventKey literal in the constructor, not the class name, is the value sent, so renaming
    /// the class leaves the request unchanged.
    /// </summary>
    public class LogChallengeEventRequest_UDPATE_CHALLENGE : GSTypedRequest<LogChallengeEventRequest_UDPATE_CHALLENGE,LogChallengeEventResponse> {
    	public LogChallengeEventRequest_UDPATE_CHALLENGE() : base("LogChallengeEventRequest")
    	{
    	    // Set at construction, so every instance carries its event key before any setter runs.
    	    request.AddString("eventKey", "UDPATE_CHALLENGE");
    	}
    	
    	/// <summary>
    	/// Wraps the raw reply so results are read through LogChallengeEventResponse accessors
    	/// rather than the bare GSObject.
    	/// </summary>
    	protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogChallengeEventResponse(response);
        }
    	
    	/// <summary>
    	/// Names the challenge the event is logged against; only the challenge-event builders have
    	/// this setter.
    	/// </summary>
    	public LogChallengeEventRequest_UDPATE_CHALLENGE SetChallengeInstanceId(string challengeInstanceId)
        {
            request.AddString("challengeInstanceId", challengeInstanceId);
            return this;
        }
        
    	public LogChallengeEventRequest_UDPATE_CHALLENGE Set_GameId(string value)
        {
            request.AddString("GameId", value);
            return this;
        }
    	public LogChallengeEventRequest_UDPATE_CHALLENGE Set_OpponentId(string value)
        {
            request.AddString("OpponentId", value);
            return this;
        }
    	/// <summary>
    	/// Win is sent as a string, not a boolean, so the caller chooses its textual form.
    	/// </summary>
    	public LogChallengeEventRequest_UDPATE_CHALLENGE Set_Win(string value)
        {
            request.AddString("Win", value);
            return this;
        }
    }
    /// <summary>
    /// Same three attributes as the challenge version, but the event is logged without a challenge
    /// instance id.
    /// </summary>
    public class LogEventRequest_UDPATE_RATING : GSTypedRequest<LogEventRequest_UDPATE_RATING,LogEventResponse> {
    	public LogEventRequest_UDPATE_RATING() : base("LogEventRequest")
    	{
    	    request.AddString("eventKey", "UDPATE_RATING");
    	}
    	
    	protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogEventResponse(response);
        }
    	
    	public LogEventRequest_UDPATE_RATING Set_GameId(string value)
        {
            request.AddString("GameId", value);
            return this;
        }
    	public LogEventRequest_UDPATE_RATING Set_OpponentId(string value)
        {
            request.AddString("OpponentId", value);
            return this;
        }
    	public LogEventRequest_UDPATE_RATING Set_Win(string value)
        {
            request.AddString("Win", value);
            return this;
        }
    }
    /// <summary>
    /// Challenge-scoped twin of LogEventRequest_UDPATE_RATING, adding SetChallengeInstanceId and a
    /// challenge-event response.
    /// </summary>
    public class LogChallengeEventRequest_UDPATE_RATING : GSTypedRequest<LogChallengeEventRequest_UDPATE_RATING,LogChallengeEventResponse> {
    	public LogChallengeEventRequest_UDPATE_RATING() : base("LogChallengeEventRequest")
    	{
    	    request.AddString("eventKey", "UDPATE_RATING");
    	}
    	
    	protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogChallengeEventResponse(response);
        }
    	
    	public LogChallengeEventRequest_UDPATE_RATING SetChallengeInstanceId(string challengeInstanceId)
        {
            request.AddString("challengeInstanceId", challengeInstanceId);
            return this;
        }
        
    	public LogChallengeEventRequest_UDPATE_RATING Set_GameId(string value)
        {
            request.AddString("GameId", value);
            return this;
        }
    	public LogChallengeEventRequest_UDPATE_RATING Set_OpponentId(string value)
        {
            request.AddString("OpponentId", value);
            return this;
        }
    	public LogChallengeEventRequest_UDPATE_RATING Set_Win(string value)
        {
            request.AddString("Win", value);
            return this;
        }
    }
    /// <summary>
    /// Carries only the event key and has no attribute setters, so sending it straight after
    /// construction leaves nothing unset.
    /// </summary>
    public class LogEventRequest_WatchVideoAds : GSTypedRequest<LogEventRequest_WatchVideoAds,LogEventResponse> {
    	public LogEventRequest_WatchVideoAds() : base("LogEventRequest")
    	{
    	    request.AddString("eventKey", "WatchVideoAds");
    	}
    	
    	protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogEventResponse(response);
        }
    	
    }
    /// <summary>
    /// The only optional field here is the challenge instance id.
    /// </summary>
    public class LogChallengeEventRequest_WatchVideoAds : GSTypedRequest<LogChallengeEventRequest_WatchVideoAds,LogChallengeEventResponse> {
    	public LogChallengeEventRequest_WatchVideoAds() : base("LogChallengeEventRequest")
    	{
    	    request.AddString("eventKey", "WatchVideoAds");
    	}
    	
    	protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogChallengeEventResponse(response);
        }
    	
    	public LogChallengeEventRequest_WatchVideoAds SetChallengeInstanceId(string challengeInstanceId)
        {
            request.AddString("challengeInstanceId", challengeInstanceId);
            return this;
        }
    }
    /// <summary>
    /// Takes GameId alone, unlike the rating and challenge events, which also take OpponentId and
    /// Win.
    /// </summary>
    public class LogEventRequest_WIN_GAME : GSTypedRequest<LogEventRequest_WIN_GAME,LogEventResponse> {
    	public LogEventRequest_WIN_GAME() : base("LogEventRequest")
    	{
    	    request.AddString("eventKey", "WIN_GAME");
    	}
    	
    	protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogEventResponse(response);
        }
    	
    	public LogEventRequest_WIN_GAME Set_GameId(string value)
        {
            request.AddString("GameId", value);
            return this;
        }
    }
    /// <summary>
    /// Unlike its LogEvent counterpart, this builder takes the challenge id as well as GameId.
    /// </summary>
    public class LogChallengeEventRequest_WIN_GAME : GSTypedRequest<LogChallengeEventRequest_WIN_GAME,LogChallengeEventResponse> {
    	public LogChallengeEventRequest_WIN_GAME() : base("LogChallengeEventRequest")
    	{
    	    request.AddString("eventKey", "WIN_GAME");
    	}
    	
    	protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogChallengeEventResponse(response);
        }
    	
    	public LogChallengeEventRequest_WIN_GAME SetChallengeInstanceId(string challengeInstanceId)
        {
            request.AddString("challengeInstanceId", challengeInstanceId);
            return this;
        }
        
    	public LogChallengeEventRequest_WIN_GAME Set_GameId(string value)
        {
            request.AddString("GameId", value);
            return this;
        }
    }
    /// <summary>
    /// Fixes leaderboardShortCode to RatingLeaderboard, and BuildResponse returns the subclass
    /// whose entries expose Rating.
    /// </summary>
    public class LeaderboardDataRequest_RatingLeaderboard : GSTypedRequest<LeaderboardDataRequest_RatingLeaderboard,LeaderboardDataResponse_RatingLeaderboard> {
    	public LeaderboardDataRequest_RatingLeaderboard() : base("LeaderboardDataRequest")
    	{
    	    request.AddString("leaderboardShortCode", "RatingLeaderboard");
    	}
    	
    	protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LeaderboardDataResponse_RatingLeaderboard(response);
        }
    	
    	public LeaderboardDataRequest_RatingLeaderboard SetChallengeInstanceId(string challengeInstanceId)
        {
            request.AddString("challengeInstanceId", challengeInstanceId);
            return this;
        }
    	/// <summary>
    	/// Numeric options are passed as long, and entryCount, offset, includeFirst and includeLast
    	/// are added only if their setter is called.
    	/// </summary>
    	public LeaderboardDataRequest_RatingLeaderboard SetEntryCount(long entryCount)
        {
            request.AddNumber("entryCount", entryCount);
            return this;
        }
    	/// <summary>
    	/// Each list setter stores the given list under its own field name through AddStringList.
    	/// </summary>
    	public LeaderboardDataRequest_RatingLeaderboard SetFriendIds(List<string> friendIds)
        {
            request.AddStringList("friendIds", friendIds);
            return this;
        }
    	public LeaderboardDataRequest_RatingLeaderboard SetIncludeFirst(long includeFirst)
        {
            request.AddNumber("includeFirst", includeFirst);
            return this;
        }
    	public LeaderboardDataRequest_RatingLeaderboard SetIncludeLast(long includeLast)
        {
            request.AddNumber("includeLast", includeLast);
            return this;
        }
    	public LeaderboardDataRequest_RatingLeaderboard SetOffset(long offset)
        {
            request.AddNumber("offset", offset);
            return this;
        }
    	/// <summary>
    	/// Sent as a boolean field, unlike the string-typed event attributes above.
    	/// </summary>
    	public LeaderboardDataRequest_RatingLeaderboard SetSocial(bool social)
        {
            request.AddBoolean("social", social);
            return this;
        }
    	public LeaderboardDataRequest_RatingLeaderboard SetTeamIds(List<string> teamIds)
        {
            request.AddStringList("teamIds", teamIds);
            return this;
        }
    	public LeaderboardDataRequest_RatingLeaderboard SetTeamTypes(List<string> teamTypes)
        {
            request.AddStringList("teamTypes", teamTypes);
            return this;
        }
    }
    /// <summary>
    /// Around-me variant with the same leaderboard code, but it has no challengeInstanceId or
    /// offset setters.
    /// </summary>
    public class AroundMeLeaderboardRequest_RatingLeaderboard : GSTypedRequest<AroundMeLeaderboardRequest_RatingLeaderboard,AroundMeLeaderboardResponse_RatingLeaderboard> {
    	public AroundMeLeaderboardRequest_RatingLeaderboard() : base("AroundMeLeaderboardRequest")
    	{
    	    request.AddString("leaderboardShortCode", "RatingLeaderboard");
    	}
    	
    	/// <summary>
    	/// Returns the rating subclass, so entries can be read with their Rating value.
    	/// </summary>
    	protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new AroundMeLeaderboardResponse_RatingLeaderboard(response);
        }
    	
    	public AroundMeLeaderboardRequest_RatingLeaderboard SetEntryCount(long entryCount)
        {
            request.AddNumber("entryCount", entryCount);
            return this;
        }
    	public AroundMeLeaderboardRequest_RatingLeaderboard SetFriendIds(List<string> friendIds)
        {
            request.AddStringList("friendIds", friendIds);
            return this;
        }
    	public AroundMeLeaderboardRequest_RatingLeaderboard SetIncludeFirst(long includeFirst)
        {
            request.AddNumber("includeFirst", includeFirst);
            return this;
        }
    	public AroundMeLeaderboardRequest_RatingLeaderboard SetIncludeLast(long includeLast)
        {
            request.AddNumber("includeLast", includeLast);
            return this;
        }
    	public AroundMeLeaderboardRequest_RatingLeaderboard SetSocial(bool social)
        {
            request.AddBoolean("social", social);
            return this;
        }
    	public AroundMeLeaderboardRequest_RatingLeaderboard SetTeamIds(List<string> teamIds)
        {
            request.AddStringList("teamIds", teamIds);
            return this;
        }
    	/// <summary>
    	/// Last setter in the chain; like the others, it returns this so calls can be strung
    	/// together before sending.
    	/// </summary>
    	public AroundMeLeaderboardRequest_RatingLeaderboard SetTeamTypes(List<string> teamTypes)
        {
            request.AddStringList("teamTypes", teamTypes);
            return this;
        }
    }
}
