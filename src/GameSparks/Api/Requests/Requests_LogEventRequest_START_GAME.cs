/*
 * Builds the START_GAME event with a GameMode string, as a plain LogEventRequest or as a
 * LogChallengeEventRequest that can also name a challenge instance. Each constructor fixes the
 * event key, and the setters add one field and return the same instance. BuildResponse wraps the
 * reply in LogEventResponse or LogChallengeEventResponse.
 */
using GameSparks.Core;

namespace GameSparks.Api.Requests{
		public class LogEventRequest_START_GAME : GSTypedRequest<LogEventRequest_START_GAME, GameSparks.Api.Responses.LogEventResponse>
		{
			public LogEventRequest_START_GAME () : base("LogEventRequest"){
				request.AddString("eventKey", "START_GAME");
			}
			override protected GameSparks.Core.GSTypedResponse BuildResponse (GameSparks.Core.GSObject response)
			{
				return new GameSparks.Api.Responses.LogEventResponse(response);
			}
			public LogEventRequest_START_GAME Set_GameMode( string value ) {
				  // GameMode goes out as free text; nothing here restricts it to a set of modes.
				  request.AddString("GameMode", value);
				  return this;
			}

		}

		public class LogChallengeEventRequest_START_GAME : GSTypedRequest<LogChallengeEventRequest_START_GAME, GameSparks.Api.Responses.LogChallengeEventResponse>
		{
			public LogChallengeEventRequest_START_GAME () : base("LogChallengeEventRequest"){
				request.AddString("eventKey", "START_GAME");
			}
			override protected GameSparks.Core.GSTypedResponse BuildResponse (GameSparks.Core.GSObject response)
			{
				return new GameSparks.Api.Responses.LogChallengeEventResponse(response);
			}
			public LogChallengeEventRequest_START_GAME SetChallengeInstanceId(string challengeInstanceId)
			{
				  // Set alongside GameMode under a different key, so the two calls can come in
				  // either order.
				  request.AddString("challengeInstanceId", challengeInstanceId);
				  return this;
			}
			public LogChallengeEventRequest_START_GAME Set_GameMode( string value ) {
				  request.AddString("GameMode", value);
				  return this;
			}

		}

}
