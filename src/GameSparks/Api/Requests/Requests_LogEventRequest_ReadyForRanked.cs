/*
 * Builds the ReadyForRanked event, with string fields OpponentId and Accept, as either a
 * LogEventRequest or a LogChallengeEventRequest. Each constructor sets the event key, and each
 * setter adds one field and returns the instance so calls chain. BuildResponse wraps the reply in
 * the response type matching the request.
 */
using GameSparks.Core;

namespace GameSparks.Api.Requests{
		public class LogEventRequest_ReadyForRanked : GSTypedRequest<LogEventRequest_ReadyForRanked, GameSparks.Api.Responses.LogEventResponse>
		{
			public LogEventRequest_ReadyForRanked () : base("LogEventRequest"){
				request.AddString("eventKey", "ReadyForRanked");
			}
			override protected GameSparks.Core.GSTypedResponse BuildResponse (GameSparks.Core.GSObject response)
			{
				return new GameSparks.Api.Responses.LogEventResponse(response);
			}
			public LogEventRequest_ReadyForRanked Set_OpponentId( string value ) {
				  request.AddString("OpponentId", value);
				  return this;
			}
			public LogEventRequest_ReadyForRanked Set_Accept( string value ) {
				  // Accept is text, not a bool; whatever string the caller passes is sent as is,
				  // with no parsing here.
				  request.AddString("Accept", value);
				  return this;
			}

		}

		public class LogChallengeEventRequest_ReadyForRanked : GSTypedRequest<LogChallengeEventRequest_ReadyForRanked, GameSparks.Api.Responses.LogChallengeEventResponse>
		{
			public LogChallengeEventRequest_ReadyForRanked () : base("LogChallengeEventRequest"){
				request.AddString("eventKey", "ReadyForRanked");
			}
			override protected GameSparks.Core.GSTypedResponse BuildResponse (GameSparks.Core.GSObject response)
			{
				return new GameSparks.Api.Responses.LogChallengeEventResponse(response);
			}
			public LogChallengeEventRequest_ReadyForRanked SetChallengeInstanceId(string challengeInstanceId)
			{
				  // The challenge form adds challengeInstanceId next to OpponentId and Accept; the
				  // three keys differ, so setter order does not matter.
				  request.AddString("challengeInstanceId", challengeInstanceId);
				  return this;
			}
			public LogChallengeEventRequest_ReadyForRanked Set_OpponentId( string value ) {
				  request.AddString("OpponentId", value);
				  return this;
			}
			public LogChallengeEventRequest_ReadyForRanked Set_Accept( string value ) {
				  request.AddString("Accept", value);
				  return this;
			}

		}

}
