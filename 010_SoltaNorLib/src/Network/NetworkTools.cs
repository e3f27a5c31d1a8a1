#region Using Directives

using System;
using SoltaNor.Core;
using SoltaNor.Types.Base;

#endregion

namespace SoltaNor.Lib.Network
{
    /// <summary>
    /// The NetworkTools class contains constants and methods used by
    /// different entities to establish connection.
    /// </summary>
    internal static class NetworkTools
    {
        #region Constants

        /// <summary>
        /// The default port number.
        /// </summary>
        public const int PORT = 17486;

        /// <summary>
        /// The context of the data transmission.
        /// </summary>
        public const string TRANSMISSON_CONTEXT = "trans";

        #region Headers

        /// <summary>
        /// The header name for the TokenState.
        /// </summary>
        public const string HEADER_TOKEN_STATE = "X-DN-TokenState";

        /// <summary>
        /// The header name for the value type.
        /// </summary>
        public const string HEADER_VALUE_TYPE = "X-DN-ValueType";

        /// <summary>
        /// The header name for the stream name.
        /// </summary>
        public const string HEADER_STREAM_NAME = "X-DN-StreamName";

        /// <summary>
        /// The header name for the token index.
        /// </summary>
        public const string HEADER_TOKEN_INDEX = "X-DN-Index";
        #endregion

        /// <summary>
        /// The MIME type of the binary transmission.
        /// </summary>
        public const string MIME_TYPE_BINARY = "application/x-dn-transmission";
        /// <summary>
        /// The MIME type of the xml transmission.
        /// </summary>
        public const string MIME_TYPE_XML = "application/x-dn-xml-transmission";
        #endregion

        #region Public methods

        /// <summary>
        /// Builds a URI for data transmission.
        /// </summary>
        /// <param name="host">The host name.</param>
        /// <param name="port">The port on that the client is listening.</param>
        /// <param name="channel">The name of the channel.</param>
        /// <returns>A uri that can be used for databrocast.</returns>
        public static string BuildTransmissionUri(string host, int port, string channel)
        {
            string uri = String.Format(
                "http://{0}:{1}/{2}/{3}/",
                host,
                port,
                NetworkTools.TRANSMISSON_CONTEXT,
                channel);

            return uri;
        }
        #endregion

    }
}
