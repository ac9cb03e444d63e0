/*
 * Sends the PostRating event with one numeric Rating field, either as a LogEventRequest or, with a
 * challenge instance id, as a LogChallengeEventRequest. The constructors set the key, and the
 * setters add fields and return the same object for chaining. Each class builds its own response
 * type from the reply.
 */
using GameSparks.Core;

namespace GameSparks.Api.Requests{
		public class LogEventRequest_PostRating : GSTypedRequest<LogEventRequest_PostRating, GameSparks.Api.Responses.LogEventResponse>
		{
			public LogEventRequest_PostRating () : base("LogEventRequest"){
				request.AddString("eventKey", "PostRating");
			}
			override protected GameSparks.Core.GSTypedResponse BuildResponse (GameSparks.Core.GSObject response)
			{
				return new GameSparks.Api.Responses.LogEventResponse(response);
			}
			public LogEventRequest_PostRating Set_Rating( long value ) {
				  // Any long is accepted; nothing here limits the rating to a range.
				  request.AddNumber("Rating", value);
				  return this;
			}

		}

		public class LogChallengeEventRequest_PostRating : GSTypedRequest<LogChallengeEventRequest_PostRating, GameSparks.Api.Responses.LogChallengeEventResponse>
		{
			public LogChallengeEventRequest_PostRating () : base("LogChallengeEventRequest"){
				request.AddString("eventKey", "PostRating");
			}
			override protected GameSparks.Core.GSTypedResponse BuildResponse (GameSparks.Core.GSObject response)
			{
				return new GameSparks.Api.Responses.LogChallengeEventResponse(response);
			}
			public LogChallengeEventRequest_PostRating SetChallengeInstanceId(string challengeInstanceId)
			{
				  // Only the challenge variant carries this field.
				  request.AddString("challengeInstanceId", challengeInstanceId);
				  return this;
			}
			public LogChallengeEventRequest_PostRating Set_Rating( long value ) {
				  request.AddNumber("Rating", value);
				  return this;
			}

		}

}
