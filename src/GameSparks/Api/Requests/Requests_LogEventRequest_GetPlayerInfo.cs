/*
 * Pairs a LogEventRequest and a LogChallengeEventRequest that share the GetPlayerInfo key and one
 * string field, id. Each constructor sets the key, and the setters add fields and return the
 * instance so calls chain. BuildResponse wraps the reply in the matching response type.
 */
using GameSparks.Core;

namespace GameSparks.Api.Requests{
		public class LogEventRequest_GetPlayerInfo : GSTypedRequest<LogEventRequest_GetPlayerInfo, GameSparks.Api.Responses.LogEventResponse>
		{
			public LogEventRequest_GetPlayerInfo () : base("LogEventRequest"){
				request.AddString("eventKey", "GetPlayerInfo");
			}
			override protected GameSparks.Core.GSTypedResponse BuildResponse (GameSparks.Core.GSObject response)
			{
				return new GameSparks.Api.Responses.LogEventResponse(response);
			}
			public LogEventRequest_GetPlayerInfo Set_id( string value ) {
				  // The id string is passed on unchanged.
				  request.AddString("id", value);
				  return this;
			}

		}

		public class LogChallengeEventRequest_GetPlayerInfo : GSTypedRequest<LogChallengeEventRequest_GetPlayerInfo, GameSparks.Api.Responses.LogChallengeEventResponse>
		{
			public LogChallengeEventRequest_GetPlayerInfo () : base("LogChallengeEventRequest"){
				request.AddString("eventKey", "GetPlayerInfo");
			}
			override protected GameSparks.Core.GSTypedResponse BuildResponse (GameSparks.Core.GSObject response)
			{
				return new GameSparks.Api.Responses.LogChallengeEventResponse(response);
			}
			public LogChallengeEventRequest_GetPlayerInfo SetChallengeInstanceId(string challengeInstanceId)
			{
				  // Written under challengeInstanceId, a different key from id, so the two setters
				  // can be called in either order.
				  request.AddString("challengeInstanceId", challengeInstanceId);
				  return this;
			}
			public LogChallengeEventRequest_GetPlayerInfo Set_id( string value ) {
				  request.AddString("id", value);
				  return this;
			}

		}

}
