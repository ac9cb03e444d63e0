/*
 * Sends the SAVE_REGION event with a single numeric region field, either as a LogEventRequest or
 * as a LogChallengeEventRequest that also carries a challenge instance id. Both set the key in the
 * constructor and return themselves from each setter so calls chain. Each builds its own response
 * type from the reply.
 */
using GameSparks.Core;

namespace GameSparks.Api.Requests{
		public class LogEventRequest_SAVE_REGION : GSTypedRequest<LogEventRequest_SAVE_REGION, GameSparks.Api.Responses.LogEventResponse>
		{
			public LogEventRequest_SAVE_REGION () : base("LogEventRequest"){
				request.AddString("eventKey", "SAVE_REGION");
			}
			override protected GameSparks.Core.GSTypedResponse BuildResponse (GameSparks.Core.GSObject response)
			{
				return new GameSparks.Api.Responses.LogEventResponse(response);
			}
			public LogEventRequest_SAVE_REGION Set_region( long value ) {
				  // region is a long number, not text; nothing here checks that it falls in a
				  // known range.
				  request.AddNumber("region", value);
				  return this;
			}

		}

		public class LogChallengeEventRequest_SAVE_REGION : GSTypedRequest<LogChallengeEventRequest_SAVE_REGION, GameSparks.Api.Responses.LogChallengeEventResponse>
		{
			public LogChallengeEventRequest_SAVE_REGION () : base("LogChallengeEventRequest"){
				request.AddString("eventKey", "SAVE_REGION");
			}
			override protected GameSparks.Core.GSTypedResponse BuildResponse (GameSparks.Core.GSObject response)
			{
				return new GameSparks.Api.Responses.LogChallengeEventResponse(response);
			}
			public LogChallengeEventRequest_SAVE_REGION SetChallengeInstanceId(string challengeInstanceId)
			{
				  request.AddString("challengeInstanceId", challengeInstanceId);
				  return this;
			}
			public LogChallengeEventRequest_SAVE_REGION Set_region( long value ) {
				  request.AddNumber("region", value);
				  return this;
			}

		}

}
