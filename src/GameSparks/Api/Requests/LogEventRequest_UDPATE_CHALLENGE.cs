/*
 * Builds a LogEventRequest with a fixed event key and three string fields set by chained setters,
 * and wraps replies in a LogEventResponse.
 */
using GameSparks.Core;

namespace GameSparks.Api.Requests{
		public class LogEventRequest_UDPATE_CHALLENGE : GSTypedRequest<LogEventRequest_UDPATE_CHALLENGE, GameSparks.Api.Responses.LogEventResponse>
		{
			public LogEventRequest_UDPATE_CHALLENGE () : base("LogEventRequest"){
				// Added first, so the key is present whatever order the setters are called in.
				request.AddString("eventKey", "UDPATE_CHALLENGE");
			}
			override protected GameSparks.Core.GSTypedResponse BuildResponse (GameSparks.Core.GSObject response)
			{
				return new GameSparks.Api.Responses.LogEventResponse(response);
			}
			public LogEventRequest_UDPATE_CHALLENGE Set_GameId( string value ) {
				  request.AddString("GameId", value);
				  return this;
			}
			public LogEventRequest_UDPATE_CHALLENGE Set_OpponentId( string value ) {
				  request.AddString("OpponentId", value);
				  return this;
			}
			public LogEventRequest_UDPATE_CHALLENGE Set_Win( string value ) {
				  // Win is sent as the text given; nothing here checks or converts it.
				  request.AddString("Win", value);
				  return this;
			}

		}
}
