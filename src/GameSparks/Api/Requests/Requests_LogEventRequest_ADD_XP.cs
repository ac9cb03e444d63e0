/*
 * Builds two requests for the same event key: a plain LogEventRequest and a
 * LogChallengeEventRequest that can also name a challenge instance. Both fix the key in the
 * constructor and add an xp number through a setter that returns the same instance for chaining.
 * Each wraps the reply in its own response type.
 */
using GameSparks.Core;

namespace GameSparks.Api.Requests{
		public class LogEventRequest_ADD_XP : GSTypedRequest<LogEventRequest_ADD_XP, GameSparks.Api.Responses.LogEventResponse>
		{
			public LogEventRequest_ADD_XP () : base("LogEventRequest"){
				request.AddString("eventKey", "ADD_XP");
			}
			/// <summary>
			/// Wraps the raw reply in LogEventResponse.
			/// </summary>
			override protected GameSparks.Core.GSTypedResponse BuildResponse (GameSparks.Core.GSObject response)
			{
				return new GameSparks.Api.Responses.LogEventResponse(response);
			}
			public LogEventRequest_ADD_XP Set_xp( long value ) {
				  // xp goes in as a number, not text, so it must fit in a long.
				  request.AddNumber("xp", value);
				  return this;
			}

		}

		public class LogChallengeEventRequest_ADD_XP : GSTypedRequest<LogChallengeEventRequest_ADD_XP, GameSparks.Api.Responses.LogChallengeEventResponse>
		{
			public LogChallengeEventRequest_ADD_XP () : base("LogChallengeEventRequest"){
				request.AddString("eventKey", "ADD_XP");
			}
			override protected GameSparks.Core.GSTypedResponse BuildResponse (GameSparks.Core.GSObject response)
			{
				return new GameSparks.Api.Responses.LogChallengeEventResponse(response);
			}
			public LogChallengeEventRequest_ADD_XP SetChallengeInstanceId(string challengeInstanceId)
			{
				  // Only the challenge variant writes challengeInstanceId; the plain request has
				  // no setter for it.
				  request.AddString("challengeInstanceId", challengeInstanceId);
				  return this;
			}
			public LogChallengeEventRequest_ADD_XP Set_xp( long value ) {
				  request.AddNumber("xp", value);
				  return this;
			}

		}

}
