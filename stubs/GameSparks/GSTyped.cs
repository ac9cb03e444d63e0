// Stand-in for the GameSparks SDK's typed request and response bases, written from the game's
// calls and the generated builders: a request is its fields plus "@class"; Send hands it to GS,
// which always calls back, with an "error" object when there is no connection or no answer.
using System;
using System.Collections.Generic;

namespace GameSparks.Core
{
    public abstract class GSTypedRequest<TRequest, TResponse>
        where TRequest : GSTypedRequest<TRequest, TResponse>
        where TResponse : GSTypedResponse
    {
        protected GSRequestData request;

        protected GSTypedRequest(string requestType)
        {
            request = new GSRequestData();
            request.AddString("@class", "." + requestType);
        }

        protected abstract GSTypedResponse BuildResponse(GSObject response);

        public void Send(Action<TResponse> callback)
        {
            GS.Send(request, response =>
            {
                TResponse typed = (TResponse)BuildResponse(response);
                if (callback != null) callback(typed);
            });
        }
    }

    public abstract class GSTypedResponse
    {
        protected GSData response;

        protected GSTypedResponse(GSData data)
        {
            response = data ?? new GSData();
        }

        public bool HasErrors { get { return response.ContainsKey("error"); } }

        public GSData Errors { get { return response.GetGSData("error"); } }

        public GSData ScriptData { get { return response.GetGSData("scriptData"); } }

        public IDictionary<string, object> JSONData { get { return response.BaseData; } }
    }
}
