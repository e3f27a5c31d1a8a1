/*
 * Serializable value types describing a token: its validity state plus the stream name and
 * position it refers to, passed by value across remoting.
 */
using System;

namespace SoltaNor.Remoting
{
    [Serializable]
    public enum RemoteTokenState
    {
        Valid, Invalid, NotSet
    }

    /// <summary>
    /// A default RemoteToken has State Valid, since Valid is the enum's zero member, with a null
    /// stream name and index 0.
    /// </summary>
    [Serializable]
    public struct RemoteToken
    {
        private readonly RemoteTokenState state;
        private readonly string streamName;
        private readonly long streamIndex;

        public RemoteToken(RemoteTokenState state, string streamName, long streamIndex)
        {
            this.state = state;
            this.streamName = streamName;
            this.streamIndex = streamIndex;
        }

        public RemoteTokenState State
        {
            get
            {
                return this.state;
            }
        }

        public string StreamName
        {
            get
            {
                return this.streamName;
            }
        }

        public long StreamIndex
        {
            get
            {
                return this.streamIndex;
            }
        }
    }
}
