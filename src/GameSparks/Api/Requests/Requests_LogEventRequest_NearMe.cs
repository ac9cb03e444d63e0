/*
 * Builds the NearMe event as a plain or a challenge log-event request, each with two number
 * fields, MAX_DIST and SINCE, set through chained setters. The constructor fixes the event key
 * before any setter runs. BuildResponse wraps the reply in LogEventResponse or
 * LogChallengeEventResponse to match the request.
 */
using GameSparks.Core;

namespace GameSparks.Api.Requests{
		public class LogEventRequest_NearMe : GSTypedRequest<LogEventRequest_NearMe, GameSparks.Api.Responses.LogEventResponse>
		{
			public LogEventRequest_NearMe () : base("LogEventRequest"){
				request.AddString("eventKey", "NearMe");
			}
			override protected GameSparks.Core.GSTypedResponse BuildResponse (GameSparks.Core.GSObject response)
			{
				return new GameSparks.Api.Responses.LogEventResponse(response);
			}
			/// <summary>
			/// Both fields are longs, so only whole numbers reach the server; a distance like 2.5
			/// must be converted by the caller, and an explicit cast to long drops the fraction to
			/// 2.
			/// </summary>
			public LogEventRequest_NearMe Set_MAX_DIST( long value ) {
				  request.AddNumber("MAX_DIST", value);
				  return this;
			}
			public LogEventRequest_NearMe Set_SINCE( long value ) {
				  request.AddNumber("SINCE", value);
				  return this;
			}

		}

		public class LogChallengeEventRequest_NearMe : GSTypedRequest<LogChallengeEventRequest_NearMe, GameSparks.Api.Responses.LogChallengeEventResponse>
		{
			public LogChallengeEventRequest_NearMe () : base("LogChallengeEventRequest"){
				request.AddString("eventKey", "NearMe");
			}
			override protected GameSparks.Core.GSTypedResponse BuildResponse (GameSparks.Core.GSObject response)
			{
				return new GameSparks.Api.Responses.LogChallengeEventResponse(response);
			}
			public LogChallengeEventRequest_NearMe SetChallengeInstanceId(string challengeInstanceId)
			{
				  request.AddString("challengeInstanceId", challengeInstanceId);
				  return this;
			}
			public LogChallengeEventRequest_NearMe Set_MAX_DIST( long value ) {
				  request.AddNumber("MAX_DIST", value);
				  return this;
			}
			public LogChallengeEventRequest_NearMe Set_SINCE( long value ) {
				  request.AddNumber("SINCE", value);
				  return this;
			}

		}

}
