/*
 * Creates requests for the GetPlayerUserName event, once as a LogEventRequest and once as a
 * LogChallengeEventRequest. Both set the event key on construction and take an id string through a
 * chained setter. The challenge form also takes a challenge instance id, and its reply is wrapped
 * in a LogChallengeEventResponse instead of a LogEventResponse.
 */
using GameSparks.Core;

namespace GameSparks.Api.Requests{
		public class LogEventRequest_GetPlayerUserName : GSTypedRequest<LogEventRequest_GetPlayerUserName, GameSparks.Api.Responses.LogEventResponse>
		{
			public LogEventRequest_GetPlayerUserName () : base("LogEventRequest"){
				request.AddString("eventKey", "GetPlayerUserName");
			}
			override protected GameSparks.Core.GSTypedResponse BuildResponse (GameSparks.Core.GSObject response)
			{
				return new GameSparks.Api.Responses.LogEventResponse(response);
			}
			public LogEventRequest_GetPlayerUserName Set_id( string value ) {
				  request.AddString("id", value);
				  return this;
			}

		}

		public class LogChallengeEventRequest_GetPlayerUserName : GSTypedRequest<LogChallengeEventRequest_GetPlayerUserName, GameSparks.Api.Responses.LogChallengeEventResponse>
		{
			public LogChallengeEventRequest_GetPlayerUserName () : base("LogChallengeEventRequest"){
				request.AddString("eventKey", "GetPlayerUserName");
			}
			override protected GameSparks.Core.GSTypedResponse BuildResponse (GameSparks.Core.GSObject response)
			{
				return new GameSparks.Api.Responses.LogChallengeEventResponse(response);
			}
			public LogChallengeEventRequest_GetPlayerUserName SetChallengeInstanceId(string challengeInstanceId)
			{
				  // Stored as text under challengeInstanceId, next to the event key set in the
				  // constructor.
				  request.AddString("challengeInstanceId", challengeInstanceId);
				  return this;
			}
			public LogChallengeEventRequest_GetPlayerUserName Set_id( string value ) {
				  request.AddString("id", value);
				  return this;
			}

		}

}
