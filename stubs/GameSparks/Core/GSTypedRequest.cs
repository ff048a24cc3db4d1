// GameSparks stand-in (client replacement): GameSparks.Core.GSTypedRequest<,>, written from its
// callers in src (ServiceHelper and the generated requests). Send hands the request to the in-process
// stand-in server; the answer comes back on the main loop one frame later.
using System;

namespace GameSparks.Core
{
    /// <summary>A request of one kind with its typed response.</summary>
    public abstract class GSTypedRequest<TReq, TResp>
        where TReq : GSTypedRequest<TReq, TResp>
        where TResp : GSTypedResponse
    {
        /// <summary>The request object; "@class" is "." + the request type.</summary>
        protected GSRequestData request;

        protected GSTypedRequest(string requestType)
        {
            request = new GSObject("." + requestType);
        }

        /// <summary>Wraps the raw answer in the typed response.</summary>
        protected abstract GSTypedResponse BuildResponse(GSObject response);

        /// <summary>Durable requests are kept until answered; the in-process server always answers, so nothing is kept.</summary>
        public TReq SetDurable(bool durable)
        {
            return (TReq)this;
        }

        /// <summary>Adds the object "scriptData".</summary>
        public TReq SetScriptData(GSRequestData scriptData)
        {
            request.AddObject("scriptData", scriptData);
            return (TReq)this;
        }

        /// <summary>
        /// Sends the request. The callback runs on the main loop (DefaultPlatform.Update), at least one
        /// frame later, never inside this call.
        /// </summary>
        public void Send(Action<TResp> callback)
        {
            GSTransport.Send(request, (GSObject answer) =>
            {
                if (callback != null)
                {
                    callback((TResp)BuildResponse(answer));
                }
            });
        }
    }
}
