/*
 * Builds a LogEventRequest that adds no field beyond its fixed event key, and wraps the server's
 * reply in a LogEventResponse.
 */
using GameSparks.Core;

namespace GameSparks.Api.Requests{
		public class LogEventRequest_LOAD_PLAYER : GSTypedRequest<LogEventRequest_LOAD_PLAYER, GameSparks.Api.Responses.LogEventResponse>
		{
			public LogEventRequest_LOAD_PLAYER () : base("LogEventRequest"){
				// Set in the constructor, before any caller touches the request.
				request.AddString("eventKey", "LOAD_PLAYER");
			}
			override protected GameSparks.Core.GSTypedResponse BuildResponse (GameSparks.Core.GSObject response)
			{
				return new GameSparks.Api.Responses.LogEventResponse(response);
			}
		}
}
