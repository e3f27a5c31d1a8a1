/*
 * Graph node that sends the token arriving on its data port to a remote receiver over HTTP. The
 * host, port and channel inputs form the target URI. Work sends a POST whose custom headers carry
 * the token's state, value type, stream name and index. The body is the value serialized with
 * BinaryFormatter and deflate-compressed; a null value is sent with an empty body. Failures are
 * traced and Work returns without rethrowing.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Lib.Properties;

namespace SoltaNor.Lib.Network
{
	[StaticNodeInfo(typeof(NTransmitter), "GetNodeInfo")]
	public class NTransmitter : VisualNode
	{
		private readonly InPort ipData;
		private readonly InPort ipHost;
		private readonly InPort ipPort;
		private readonly InPort ipChannel;
		private readonly IFormatter formatter;

		public static NodeInfoAttribute GetNodeInfo()
		{
			return new NodeInfoAttribute(Resources.NTransmitter_Caption, Resources.Group_Network,
			Resources.NTransmitter_Description);
		}

		public NTransmitter()
			: base(true, false)
		{
			ipHost = new InPort(this, "host", typeof(string));
			ipPort = new InPort(this, "port", typeof(int));
			ipChannel = new InPort(this, "channel", typeof(string));

			ipData = new InPort(this, "data");
			// Accepts any output port and adopts its supported type, so serialization problems
			// surface only when Work runs.
			ipData.CompatibilityChecker = CheckSerializable;

			formatter = new BinaryFormatter();

			AttachExtension(new InPortPersistenceExt());
		}

		public override void OnInitPortDefaults()
		{
			base.OnInitPortDefaults();
			// The port input starts with NetworkTools.PORT, the same fallback Work passes to
			// GetValue.
			ipPort.UpdateToken(new Token(NetworkTools.PORT));
		}

		private static Boolean CheckSerializable(OutPort oP, out Type selectedType)
		{
			selectedType = oP.SupportedType;
			return true;
		}

		protected override void InitVisualization(NodeVisualization nVis)
		{
			base.InitVisualization(nVis);

			ipHost.AttachExtension(new PortVisualization(PortOrientation.TOP, 0));
			ipPort.AttachExtension(new PortVisualization(PortOrientation.TOP, 1));
			ipChannel.AttachExtension(new PortVisualization(PortOrientation.TOP, 2));
			ipData.AttachExtension(new PortVisualization(PortOrientation.BOTTOM, 0));
		}

		public override void Work(TokenSet ts)
		{
			// With data excluded, MinTokenState is taken over the other ports; the data token's
			// own state is forwarded in the X-DN-TokenState header.
			ts.ExcludeFromMinMaxCalculation("data"); // Data trigger the node  -- but it will be send serialized.
			TokenState tState = ts.MinTokenState;
			if (tState != TokenState.Valid) return;

			// b) read inputs
			String host = ts[ipHost].GetValue("localhost");
			// The GetValue arguments are the fallbacks: localhost, NetworkTools.PORT and the
			// channel default.
			Int32 port = ts[ipPort].GetValue(NetworkTools.PORT);
			String channel = ts[ipChannel].GetValue("default");
			Token data = ts[ipData];

			// c) execute
			String uriString = NetworkTools.BuildTransmissionUri(host, port, channel);
			var webReq = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(uriString);

			webReq.UserAgent = "SoltaNors NTransmitter";
			// Timeout is in milliseconds, so five seconds.
			webReq.Timeout = 5 * 1000;
			webReq.Method = "POST";
			webReq.ContentType = "application/x-dn-transmission";

			// The headers describe the token apart from the body; a null value is sent as the type
			// name "null" with no body.
			webReq.Headers.Add("X-DN-TokenState", Enum.GetName(typeof(TokenState), data.State));
			webReq.Headers.Add("X-DN-ValueType", (data.Value != null ? data.Value.GetType().FullName : "null"));
			webReq.Headers.Add("X-DN-StreamName", (data.Stream != null ? data.Stream.Name : "null"));
			webReq.Headers.Add("X-DN-Index", data.Index.ToString());

			if (data.Value != null)
			{
				System.IO.Stream dataStream;
				try
				{
					dataStream = webReq.GetRequestStream();
				}
				catch (System.Net.WebException e)
				{
					// The error is traced only when the node sits in a graph with a runtime; in
					// every case nothing is sent.
					if ((Graph != null) && (Graph.Runtime != null))
					{
						TraceError(451, Resources.NTransmitter_NetworkTransmissionFailed, e);
					}
					return;
				}

				// The body goes through a deflate stream, so the receiver must inflate it before
				// deserializing.
				System.IO.Compression.DeflateStream serializedDataStream =
					new System.IO.Compression.DeflateStream(dataStream, System.IO.Compression.CompressionMode.Compress);
				try
				{
					TraceVerbose(446, Resources.NTransmitter_SerializationStarted);
					formatter.Serialize(serializedDataStream, data.Value);
					TraceVerbose(447, Resources.NTransmitter_SerializationFinished);
				}
				catch (Exception e)
				{
					TraceError(448, Resources.NTransmitter_SerializationFailed, e);
					return;
				}
				finally
				{
					// Closing the deflate stream writes its last compressed block before the
					// request stream is closed; this also runs when serialization fails.
					serializedDataStream.Flush();
					serializedDataStream.Close();
					dataStream.Flush();
					dataStream.Close();
				}
			}
			else
			{
				// With no body, an explicit zero length is set before GetResponse.
				webReq.ContentLength = 0;
			}

			try
			{
				TraceVerbose(449, Resources.NTransmitter_NetworkTransmissionStarted);
				// GetResponse performs the exchange. The response is closed unread, so only an
				// error status or a timeout surfaces, as an exception.
				var webResp = webReq.GetResponse();
				webResp.Close();
				TraceVerbose(450, Resources.NTransmitter_NetworkTransmissionFinished);
			}
			catch (Exception e)
			{
				if ((Graph != null) && (Graph.Runtime != null))
				{
					TraceError(451, Resources.NTransmitter_NetworkTransmissionFailed, e);
				}
				return;
			}
		}
	}
}
