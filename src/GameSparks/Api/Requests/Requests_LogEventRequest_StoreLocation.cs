/*
 * Builds the StoreLocation event with LONGITUDE and LATITUDE as numeric fields, sent either as a
 * LogEventRequest or as a LogChallengeEventRequest that can also name a challenge instance. The
 * constructor sets the event key, and each setter adds one field and returns the instance for
 * chaining. BuildResponse wraps the reply in the matching response type.
 */
using GameSparks.Core;

namespace GameSparks.Api.Requests{
		public class LogEventRequest_StoreLocation : GSTypedRequest<LogEventRequest_StoreLocation, GameSparks.Api.Responses.LogEventResponse>
		{
			public LogEventRequest_StoreLocation () : base("LogEventRequest"){
				request.AddString("eventKey", "StoreLocation");
			}
			override protected GameSparks.Core.GSTypedResponse BuildResponse (GameSparks.Core.GSObject response)
			{
				return new GameSparks.Api.Responses.LogEventResponse(response);
			}
			/// <summary>
			/// Coordinates are longs, so only whole numbers fit: a longitude of 12.7 passed through
			/// an explicit cast arrives as 12, losing the fraction.
			/// </summary>
			public LogEventRequest_StoreLocation Set_LONGITUDE( long value ) {
				  request.AddNumber("LONGITUDE", value);
				  return this;
			}
			public LogEventRequest_StoreLocation Set_LATITUDE( long value ) {
				  request.AddNumber("LATITUDE", value);
				  return this;
			}

		}

		public class LogChallengeEventRequest_StoreLocation : GSTypedRequest<LogChallengeEventRequest_StoreLocation, GameSparks.Api.Responses.LogChallengeEventResponse>
		{
			public LogChallengeEventRequest_StoreLocation () : base("LogChallengeEventRequest"){
				request.AddString("eventKey", "StoreLocation");
			}
			override protected GameSparks.Core.GSTypedResponse BuildResponse (GameSparks.Core.GSObject response)
			{
				return new GameSparks.Api.Responses.LogChallengeEventResponse(response);
			}
			public LogChallengeEventRequest_StoreLocation SetChallengeInstanceId(string challengeInstanceId)
			{
				  request.AddString("challengeInstanceId", challengeInstanceId);
				  return this;
			}
			public LogChallengeEventRequest_StoreLocation Set_LONGITUDE( long value ) {
				  request.AddNumber("LONGITUDE", value);
				  return this;
			}
			public LogChallengeEventRequest_StoreLocation Set_LATITUDE( long value ) {
				  request.AddNumber("LATITUDE", value);
				  return this;
			}

		}

}
