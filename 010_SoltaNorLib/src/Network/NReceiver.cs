/*
 * Receives tokens over HTTP and emits them one at a time on its data output. Work builds a listen
 * prefix from host, port and channel, swaps the listener's prefix when that changes, starts the
 * listener once, and dequeues at most one received token per call. The listener callback runs
 * apart from Work. It reads token state, value type, stream name and index from X-DN headers, then
 * decompresses and deserializes the body. It queues the resulting token under a lock on the shared
 * queue, activates the node, replies "OK" and re-arms itself for the next request.
 */
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Lib.Properties;
using SoltaNor.Types.Base;

using System;
using System.Collections.Specialized;
using System.IO.Compression;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Collections.Generic;

namespace SoltaNor.Lib.Network
{
    [StaticNodeInfo(typeof(NReceiver), "GetNodeInfo")]
    public class NReceiver : VisualNode
    {
        public static NodeInfoAttribute GetNodeInfo()
        {
            return new NodeInfoAttribute(Resources.NReceiver_Caption,
                                         Resources.Group_Network,
                                         Resources.NReceiver_Description);
        }

        /// <summary>
        /// Current stream object, reused while incoming requests keep naming the same stream.
        /// </summary>
        private Stream stream;

        private readonly InPort ipHost;
        private readonly InPort ipPort;
        private readonly InPort ipChannel;
        private readonly OutPort opData;
        private readonly HttpListener httpListener;
        private ListenEndPoint lastUsedEndPoint;
        private readonly IFormatter formatter;

        /// <summary>
        /// Shared between the listener callback and Work; every access locks on the queue itself.
        /// </summary>
        private readonly Queue<Token> receivedTokens;

        public NReceiver()
            : base(true, false)
        {
            // INPORTS
            this.ipHost = new InPort(this, "host", typeof(string));
            this.ipPort = new InPort(this, "port", typeof(int));
            this.ipChannel = new InPort(this, "channel", typeof(string));

            // OUTPORTS
            this.opData = new OutPort(this, "data");
            // The data output has no declared type, and the checker accepts every in-port with no
            // selected type.
            this.opData.CompatibilityChecker = this.CheckCompatibility;

            this.receivedTokens = new Queue<Token>();
            this.httpListener = new HttpListener();
            this.lastUsedEndPoint = null;

            this.formatter = new BinaryFormatter();

            this.AttachExtension(new InPortPersistenceExt());
        }

        private bool CheckCompatibility(InPort iP, out Type selectedType)
        {
            selectedType = null;
            return true;
        }

        public override void OnInitPortDefaults()
        {
            base.OnInitPortDefaults(); // IMPORTANT TO BE CALLED FIRST!

            // sensible port default values
            this.ipHost.UpdateToken(new Token("+") /* AllAdressesPlaceholder */);
            this.ipPort.UpdateToken(new Token(NetworkTools.PORT));
        }

        protected override void InitVisualization(NodeVisualization nVis)
        {
            base.InitVisualization(nVis);
            this.ipHost.AttachExtension(new PortVisualization(PortOrientation.LEFT, 0));
            this.ipPort.AttachExtension(new PortVisualization(PortOrientation.LEFT, 1));
            this.ipChannel.AttachExtension(new PortVisualization(PortOrientation.LEFT, 2));
            this.opData.AttachExtension(new PortVisualization(PortOrientation.BOTTOM, 0));
        }

        private static ListenEndPoint BuildEndPoint(string host, int port, string channel)
        {
            return new ListenEndPoint(host, port, "trans/" + channel + "/");
        }

        public override void Work(TokenSet ts)
        {
            TokenState tokenState = ts.MinTokenState;

            // Only fully valid parameter tokens let Work run; otherwise queued tokens wait.
            if (tokenState != TokenState.Valid)
                return;
            Token ipHostToken = ts[this.ipHost];
            string host = ipHostToken.GetValue("localhost", true);
            Token ipPortToken = ts[this.ipPort];
            int port = ipPortToken.GetValue(NetworkTools.PORT, true);
            string channel = ts[this.ipChannel].GetValue("default", true);

            ListenEndPoint ep = BuildEndPoint(host, port, channel);
            // Endpoints compare by value, so the prefix is only touched when host, port or channel
            // actually changes; the old prefix is removed before the new one is added.
            if (this.lastUsedEndPoint == null || !this.lastUsedEndPoint.Equals(ep))
            {
                if (this.lastUsedEndPoint != null)
                    this.httpListener.Prefixes.Remove(this.lastUsedEndPoint.ToString());
                // If adding fails, lastUsedEndPoint keeps its old value, so the next Work call
                // with the same inputs tries again.
                try
                {
                    this.httpListener.Prefixes.Add(ep.ToString());
                    this.lastUsedEndPoint = ep;
                }
                catch (Exception e)
                {
                    base.TraceError(452, Resources.NReceiver_ListeningFailed, e);
                }
            }

            // Only one BeginGetContext is issued here; the callback re-arms itself, so at most one
            // request is pending at a time.
            if (!this.httpListener.IsListening)
            {
                this.httpListener.Start();
                this.httpListener.BeginGetContext(this.HttpListenerGetContextCallback, this.httpListener);
            }

            // At most one token leaves per Work call, even if several are queued.
            Token? rto = null;
            lock (this.receivedTokens)
            {
                if (this.receivedTokens.Count > 0)
                    rto = this.receivedTokens.Dequeue();
            }
            if (rto != null)
            {
                this.opData.UpdateToken(rto.Value);
                base.Reactivate = true; // must be called after assigning output token
            }
        }

        private void HttpListenerGetContextCallback(IAsyncResult result)
        {
            HttpListener listener = (HttpListener) result.AsyncState;
            try
            {
                HttpListenerContext context = listener.EndGetContext(result);
                HttpListenerRequest request = context.Request;

                // A missing state header means Invalid and a missing index means 0. Unknown state
                // names or a non-numeric index throw ArgumentException or FormatException, caught
                // below.
                TokenState tokenState = (TokenState)Enum.Parse(typeof(TokenState),
                    GetHeaderValue(request.Headers, "X-DN-TokenState", Enum.GetName(typeof(TokenState), TokenState.Invalid)));
                string valueType = GetHeaderValue(request.Headers, "X-DN-ValueType", null);
                string streamName = GetHeaderValue(request.Headers, "X-DN-StreamName", "null");
                long index = Int64.Parse(GetHeaderValue(request.Headers, "X-DN-Index", "0"));

                bool valueIsNull = false;
                // A value type of "null" or an explicitly empty body yields a null value without
                // reading the body.
                if (valueType == null || valueType == "null" || request.ContentLength64 == 0)
                    valueIsNull = true;

                Stream stream = this.GetStream(streamName);

                object value = null;
                if (!valueIsNull)
                {
                    System.IO.Stream inputStream = request.InputStream;
                    // The body is expected as raw deflate data wrapping a BinaryFormatter payload.
                    DeflateStream ds = new DeflateStream(inputStream, CompressionMode.Decompress);
                    try
                    {
                        base.TraceVerbose(453, Resources.NReceiver_DeserializationStarted);
                        value = this.formatter.Deserialize(ds);
                        base.TraceVerbose(454, Resources.NReceiver_DeserializationFinished);
                    }
                    catch (SerializationException se)
                    {
                        base.TraceError(455, Resources.NReceiver_DeserializationFailed, se);
                        value = null;
                    }
                    ds.Close();
                    inputStream.Close();
                }

                lock (this.receivedTokens)
                    this.receivedTokens.Enqueue(new Token(value, tokenState, stream, index));
                base.Activate(); // activate after assignment of received token

                HttpListenerResponse response = context.Response;
                Encoding encoder = Encoding.ASCII;
                byte[] dataBuffer = encoder.GetBytes("OK");

                response.ContentLength64 = dataBuffer.LongLength;
                response.ContentEncoding = encoder;
                System.IO.Stream outputStream = response.OutputStream;
                outputStream.Write(dataBuffer, 0, dataBuffer.Length);
                outputStream.Close();
            }
            catch (HttpListenerException e)
            {
                if (this.Graph != null && this.Graph.Runtime != null)
                    base.TraceError(456, Resources.NReceiver_ReceivingFailed, e);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException || e is System.IO.InvalidDataException)
            {
                base.TraceError(456, Resources.NReceiver_ReceivingFailed, e);
            }

            // This runs after both catch blocks, so a failed request does not end reception; it
            // stops once the listener is stopped or the node disposed.
            if (listener.IsListening && !base.IsDisposed)
                listener.BeginGetContext(this.HttpListenerGetContextCallback, listener);
        }

        private static string GetHeaderValue(NameValueCollection headers, string name, string defValue)
        {
            return headers.Get(name) ?? defValue;
        }

        /// <summary>
        /// "null" or a missing name gives no stream. A changed name replaces the stream object, so
        /// the names A, A, B, A produce three distinct Stream instances.
        /// </summary>
        private Stream GetStream(string name)
        {
            if (name == null || name == "null")
                return null;

            if (this.stream == null)
            {
                this.stream = new Stream(this, name);
            }
            else if (this.stream.Name != name)
            {
                this.stream = new Stream(this, name);
            }

            return this.stream;
        }

        /// <summary>
        /// Stopping the listener here makes the pending callback see IsListening false and not
        /// re-arm.
        /// </summary>
        protected override void OnDisposing()
        {
            if (this.httpListener.IsListening)
                this.httpListener.Stop();

            base.OnDisposing();
        }

        /// <summary>
        /// Value object for one listen prefix; equality and hash use host name, port and prefix,
        /// compared case-sensitively.
        /// </summary>
        class ListenEndPoint
        {
            public string Hostname
            {
                get;
                private set;
            }

            public int Port
            {
                get;
                private set;
            }

            public string Prefix
            {
                get;
                private set;
            }

            public ListenEndPoint(string hostname, int port, string prefix)
            {
                if (hostname == null)
                    throw new ArgumentNullException("hostname");
                // Only ports 1 to 65535 are accepted; the exception is thrown from BuildEndPoint,
                // outside Work's try block.
                if (port < 1 || port > 65535)
                    throw new ArgumentException("Der Port muss zwischen 1 und 65535 liegen.", "port");
                if (prefix == null)
                    throw new ArgumentNullException("prefix");

                this.Hostname = hostname;
                this.Port = port;
                this.Prefix = prefix;
            }

            public override bool Equals(object obj)
            {
                if (obj == null || !(obj is ListenEndPoint))
                    return false;

                ListenEndPoint ep = (ListenEndPoint) obj;
                return ep.Hostname.Equals(this.Hostname) && ep.Prefix.Equals(this.Prefix) && ep.Port == this.Port;
            }

            public override int GetHashCode()
            {
                return this.Hostname.GetHashCode() + this.Prefix.GetHashCode() + this.Port;
            }

            public override string ToString()
            {
                // Produces the HttpListener prefix; it ends in a slash because BuildEndPoint's
                // prefix does.
                return string.Format("http://{0}:{1}/{2}", this.Hostname, this.Port, this.Prefix);
            }
        }
    }
}
