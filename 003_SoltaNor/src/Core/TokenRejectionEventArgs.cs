/*
 * Event data carrying the Token that a TokenSynchronizer discarded.
 */
using System;

namespace SoltaNor.Core
{
    public class TokenRejectionEventArgs : EventArgs
    {
        public readonly Token token;

        public TokenRejectionEventArgs(Token token)
        {
            this.token = token;
        }
    }
}
