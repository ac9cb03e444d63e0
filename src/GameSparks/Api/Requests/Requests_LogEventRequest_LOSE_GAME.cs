/*
 * Builds the LOSE_GAME event as a LogEventRequest or as a LogChallengeEventRequest. Each fixes the
 * key in its constructor and adds a GameId string through a setter that returns the instance. The
 * challenge form adds a challengeInstanceId setter and builds a LogChallengeEventResponse from the
 * reply.
 */
using GameSparks.Core;

namespace GameSparks.Api.Requests{
		public class LogEventRequest_LOSE_GAME : GSTypedRequest<LogEventRequest_LOSE_GAME, GameSparks.Api.Responses.LogEventResponse>
		{
			public LogEventRequest_LOSE_GAME () : base("LogEventRequest"){
				request.AddString("eventKey", "LOSE_GAME");
			}
			override protected GameSparks.Core.GSTypedResponse BuildResponse (GameSparks.Core.GSObject response)
			{
				return new GameSparks.Api.Responses.LogEventResponse(response);
			}
			public LogEventRequest_LOSE_GAME Set_GameId( string value ) {
				  // GameId is sent as text exactly as passed.
				  request.AddString("GameId", value);
				  return this;
			}

		}

		public class LogChallengeEventRequest_LOSE_GAME : GSTypedRequest<LogChallengeEventRequest_LOSE_GAME, GameSparks.Api.Responses.LogChallengeEventResponse>
		{
			public LogChallengeEventRequest_LOSE_GAME () : base("LogChallengeEventRequest"){
				request.AddString("eventKey", "LOSE_GAME");
			}
			override protected GameSparks.Core.GSTypedResponse BuildResponse (GameSparks.Core.GSObject response)
			{
				return new GameSparks.Api.Responses.LogChallengeEventResponse(response);
			}
			public LogChallengeEventRequest_LOSE_GAME SetChallengeInstanceId(string challengeInstanceId)
			{
				  // The two setters write different keys, so setting both in either order gives
				  // the same request.
				  request.AddString("challengeInstanceId", challengeInstanceId);
				  return this;
			}
			public LogChallengeEventRequest_LOSE_GAME Set_GameId( string value ) {
				  request.AddString("GameId", value);
				  return this;
			}

		}

}
