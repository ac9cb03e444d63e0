/*
 * Builds the SAVE_PROGRESSION event as a LogEventRequest or a LogChallengeEventRequest with three
 * fields: currentLevel and currentStory as numbers and isNewProfile as a string. The event key is
 * set in the constructor, and each setter adds one field and returns the instance for chaining.
 * BuildResponse wraps the reply in the matching response type.
 */
using GameSparks.Core;

namespace GameSparks.Api.Requests{
		public class LogEventRequest_SAVE_PROGRESSION : GSTypedRequest<LogEventRequest_SAVE_PROGRESSION, GameSparks.Api.Responses.LogEventResponse>
		{
			public LogEventRequest_SAVE_PROGRESSION () : base("LogEventRequest"){
				request.AddString("eventKey", "SAVE_PROGRESSION");
			}
			override protected GameSparks.Core.GSTypedResponse BuildResponse (GameSparks.Core.GSObject response)
			{
				return new GameSparks.Api.Responses.LogEventResponse(response);
			}
			/// <summary>
			/// Example: Set_currentLevel(4).Set_currentStory(2) adds currentLevel 4 and
			/// currentStory 2 as numbers next to the event key; a setter left uncalled adds no key.
			/// </summary>
			public LogEventRequest_SAVE_PROGRESSION Set_currentLevel( long value ) {
				  request.AddNumber("currentLevel", value);
				  return this;
			}
			public LogEventRequest_SAVE_PROGRESSION Set_currentStory( long value ) {
				  request.AddNumber("currentStory", value);
				  return this;
			}
			public LogEventRequest_SAVE_PROGRESSION Set_isNewProfile( string value ) {
				  // Sent as text; a caller holding a bool must turn it into a string first, and
				  // nothing here checks which string it is.
				  request.AddString("isNewProfile", value);
				  return this;
			}

		}

		public class LogChallengeEventRequest_SAVE_PROGRESSION : GSTypedRequest<LogChallengeEventRequest_SAVE_PROGRESSION, GameSparks.Api.Responses.LogChallengeEventResponse>
		{
			public LogChallengeEventRequest_SAVE_PROGRESSION () : base("LogChallengeEventRequest"){
				request.AddString("eventKey", "SAVE_PROGRESSION");
			}
			override protected GameSparks.Core.GSTypedResponse BuildResponse (GameSparks.Core.GSObject response)
			{
				return new GameSparks.Api.Responses.LogChallengeEventResponse(response);
			}
			public LogChallengeEventRequest_SAVE_PROGRESSION SetChallengeInstanceId(string challengeInstanceId)
			{
				  request.AddString("challengeInstanceId", challengeInstanceId);
				  return this;
			}
			public LogChallengeEventRequest_SAVE_PROGRESSION Set_currentLevel( long value ) {
				  request.AddNumber("currentLevel", value);
				  return this;
			}
			public LogChallengeEventRequest_SAVE_PROGRESSION Set_currentStory( long value ) {
				  request.AddNumber("currentStory", value);
				  return this;
			}
			public LogChallengeEventRequest_SAVE_PROGRESSION Set_isNewProfile( string value ) {
				  request.AddString("isNewProfile", value);
				  return this;
			}

		}

}
