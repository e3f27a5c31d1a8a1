/*
 * Carries the in-port, out-port and event type of one connection event to its handlers. All three
 * values are set once in the constructor, with no checks, and the getters only read them back.
 */
using System;

namespace SoltaNor.Core
{
    public class ConnectionEventArgs : EventArgs
    {
        #region Variables

        private readonly InPort iP;
        private readonly OutPort oP;
        private readonly ConnectionEventTyp typ;

        #endregion

        #region Contructor

        public ConnectionEventArgs(InPort inPort, OutPort outPort, ConnectionEventTyp typ)
        {
            iP = inPort;
            oP = outPort;
            this.typ = typ;
        }

        #endregion

        #region Public properties (Get)

        public InPort InPort
        {
            get { return iP; }
        }

        public OutPort OutPort
        {
            get { return oP; }
        }

        public ConnectionEventTyp EventTyp
        {
            get { return typ; }
        }

        #endregion
    }
}
