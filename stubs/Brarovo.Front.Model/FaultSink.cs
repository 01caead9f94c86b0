// Front stand-in: a server channel sink that turns a Fault thrown by the restaurant into the exception of the
// API version whose contract the called method belongs to.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;

namespace Brarovo.Front.Model
{
    public sealed class FaultSinkProvider : IServerChannelSinkProvider
    {
        /// <summary>Per assembly of a version (its contract, and its mapping, since Mono names the implementing
        /// method as the called one): how that API version names each fault.</summary>
        public static readonly Dictionary<Assembly, Func<Fault, Exception>> Translators = new Dictionary<Assembly, Func<Fault, Exception>>();

        public IServerChannelSinkProvider Next { get; set; }

        public IServerChannelSink CreateSink(IChannelReceiver channel)
        {
            return new FaultSink(Next.CreateSink(channel));
        }

        public void GetChannelData(IChannelDataStore channelData)
        {
        }

        private sealed class FaultSink : IServerChannelSink
        {
            public FaultSink(IServerChannelSink next)
            {
                NextChannelSink = next;
            }

            public IServerChannelSink NextChannelSink { get; }

            public IDictionary Properties => null;

            public ServerProcessing ProcessMessage(IServerChannelSinkStack sinkStack, IMessage requestMsg, ITransportHeaders requestHeaders,
                Stream requestStream, out IMessage responseMsg, out ITransportHeaders responseHeaders, out Stream responseStream)
            {

                var processing = NextChannelSink.ProcessMessage(sinkStack, requestMsg, requestHeaders, requestStream,
                    out responseMsg, out responseHeaders, out responseStream);
                if (responseMsg is IMethodReturnMessage result && result.Exception is Fault fault && requestMsg is IMethodCallMessage call
                    && Translators.TryGetValue(call.MethodBase.DeclaringType.Assembly, out var translate))
                    responseMsg = new ReturnMessage(translate(fault), call);
                return processing;
            }

            public void AsyncProcessResponse(IServerResponseChannelSinkStack sinkStack, object state, IMessage msg, ITransportHeaders headers, Stream stream)
            {
                throw new NotSupportedException();
            }

            public Stream GetResponseStream(IServerResponseChannelSinkStack sinkStack, object state, IMessage msg, ITransportHeaders headers)
            {
                return null;
            }
        }
    }
}
