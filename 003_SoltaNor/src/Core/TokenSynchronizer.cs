/*
 * Matches tokens that arrive on several InPorts by their Index within a single Stream, and emits
 * one TokenSet for each index at which every connected port has a token. Each call to
 * ProcessActivation reads only the ports whose current token is new. It buffers those tokens in
 * per-port linked lists, checks the indexes seen in that call for completeness, and enqueues
 * finished sets on Queue for a consumer. A token from a different stream empties all buffers.
 * Buffered tokens that fall below the sliding window set by IndexSyncWindow are dropped. Every
 * discarded token is reported through Rejection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SoltaNor.Core
{
    public class TokenSynchronizer
    {
        /// <summary>
        /// Position i in inPorts corresponds to position i in tokens and in each TokenSet.
        /// </summary>
        private readonly List<InPort> inPorts;
        /// <summary>
        /// Per-port buffers of tokens not yet matched, in arrival order.
        /// </summary>
        private readonly List<LinkedList<Token>> tokens;
        /// <summary>
        /// Completed sets are only enqueued here; removing them is up to the caller.
        /// </summary>
        private readonly Queue<TokenSet> queue;
        private int syncWindow;

        /// <summary>
        /// Tokens are buffered only while their Stream equals this value; it is null at the start
        /// and after Reset.
        /// </summary>
        private Stream lastStream = null;
        private long minIndex = 0;
        /// <summary>
        /// A value of -1 means no index has been seen since the last reset.
        /// </summary>
        private long maxIndex = -1;

        #region events

        /// <summary>
        /// Handlers are kept in a list that is created on the first add and dropped when the last
        /// handler is removed.
        /// </summary>
        public event EventHandler<TokenRejectionEventArgs> Rejection
        {
            add
            {
                if (rejectionHandler == null)
                    rejectionHandler = new List<EventHandler<TokenRejectionEventArgs>>();
                rejectionHandler.Add(value);
            }
            remove
            {
                rejectionHandler.Remove(value);
                if (rejectionHandler.Count == 0)
                    rejectionHandler = null;
            }
        }

        private List<EventHandler<TokenRejectionEventArgs>> rejectionHandler = null;

        protected void OnRejection(Token token)
        {
            if (rejectionHandler != null)
            {
                TokenRejectionEventArgs e = new TokenRejectionEventArgs(token);
                // The loop runs over a copy, so a handler may unsubscribe while the event is being
                // raised.
                foreach (EventHandler<TokenRejectionEventArgs> handler in rejectionHandler.ToArray())
                    handler(this, e);
            }
        }

        #endregion events

        /// <summary>
        /// Ports are copied in enumeration order, and that order fixes the buffer index for each
        /// port.
        /// </summary>
        public TokenSynchronizer(IEnumerable<InPort> inPorts, int indexSyncWindow)
        {
            this.inPorts = new List<InPort>();
            this.tokens = new List<LinkedList<Token>>();
            this.queue = new Queue<TokenSet>();
            this.syncWindow = indexSyncWindow;

            foreach (InPort inPort in inPorts)
            {
                this.inPorts.Add(inPort);
                tokens.Add(new LinkedList<Token>());
            }
            this.inPorts.TrimExcess();
        }

        public IEnumerable<InPort> SyncedInPorts
        {
            get { return inPorts; }
        }

        public Queue<TokenSet> Queue
        {
            get { return queue; }
        }

        public int IndexSyncWindow
        {
            get { return syncWindow; }
            set { syncWindow = value; }
        }

        public void ProcessActivation()
        {
            int cInPorts = inPorts.Count;

            // macht Sinn für Syncwindow && Odereingang
            Dictionary<long, List<int>> indexValues = new Dictionary<long, List<int>>(cInPorts);

            int id;
            Token token;
            for (id = 0; id < inPorts.Count; id++)
            {
                if (inPorts[id].IsCurrentTokenNew)
                {
                    // neuer Token liegt an
                    token = inPorts[id].CurrentToken;
                    if (token.Stream == lastStream)
                    {
                        // A token below minIndex has already slid out of the window and is
                        // rejected at once.
                        if (token.Index >= minIndex)
                        {
                            // Token ablegen
                            tokens[id].AddLast(token);
                            // Index an zugehöriges Array binden
                            if (!indexValues.ContainsKey(token.Index))
                                indexValues[token.Index] = new List<int>();
                            indexValues[token.Index].Add(id);
                            // maxIndex neu bestimmen
                            if (token.Index > maxIndex)
                                maxIndex = token.Index;
                        }
                        else
                        {
                            // alter token, weltfremd; melden
                            OnRejection(token);
                        }
                    }
                    else // neuer Stream ... altes System löschen und restarten
                    {
                        // Reset rejects every buffered token, so the index map for this call is
                        // cleared too. Because Reset sets maxIndex to -1, the new token's index
                        // then becomes maxIndex.
                        indexValues.Clear();
                        Reset();
                        tokens[id].AddLast(token);
                        indexValues[token.Index] = new List<int>();
                        indexValues[token.Index].Add(id);
                        // maxIndex neu bestimmen
                        if (token.Index > maxIndex)
                            maxIndex = token.Index;
                        lastStream = token.Stream;
                    }
                }
            }

            LinkedListNode<Token>[] nodes = new LinkedListNode<Token>[cInPorts];
            bool[] unconnected = new bool[cInPorts];

            foreach (KeyValuePair<long, List<int>> indexValue in indexValues)
            {
                // jeder InPort muss am Index von  currentTokenInPort gefüllt sein
                long index = indexValue.Key;
                List<int> receivedInPorts = indexValue.Value;
                bool complete = true;
                for (int i = 0; i < cInPorts; i++)
                {
                    // A port that delivered this index in this call has that token as the last
                    // node of its buffer.
                    if (receivedInPorts.Contains(i))
                    {
                        nodes[i] = tokens[i].Last;
                    }
                    else
                    {
                        // Otherwise the port's buffer is searched linearly for an earlier token
                        // with the same index.
                        LinkedListNode<Token> curNode = tokens[i].First;
                        while (curNode != null && (curNode.Value.Index != index))
                            curNode = curNode.Next;
                        if (curNode != null)
                        {
                            nodes[i] = curNode;
                        }
                        else if (!inPorts[i].IsConnected())
                        {
                            unconnected[i] = true;
                        }
                        else
                        {
                            // One connected port without a token at this index leaves the set
                            // incomplete; its tokens stay buffered for a later call.
                            complete = false;
                            break;
                        }
                    }
                }
                if (complete)
                {
                    TokenSet set = new TokenSet(cInPorts);
                    for (int i = 0; i < cInPorts; i++)
                    {
                        if (unconnected[i])
                        {
                            Token curToken = inPorts[i].CurrentToken;
                            // A new Token is built from the port's current value and state, so
                            // nothing is removed from a buffer for this port.
                            set.Add(inPorts[i].Name, new Token(curToken.Value, curToken.State));
                        }
                        else
                        {
                            set.Add(inPorts[i].Name, nodes[i].Value);
                            // Matched tokens leave their buffers, so each one goes into at most
                            // one set.
                            tokens[i].Remove(nodes[i]);
                        }
                    }
                    queue.Enqueue(set);
                }
            }

            // With syncWindow 3, minIndex 0 and maxIndex 5, the spread 5 exceeds 3, so minIndex
            // becomes 2 and Cleanup rejects buffered tokens with index 0 and 1.
            if (maxIndex - minIndex > syncWindow)
            {
                minIndex = maxIndex - syncWindow;
                Cleanup();
            }
        }

        /// <summary>
        /// Returns true when at least one port's current token has a non-null Stream and all
        /// non-null streams are equal; ports with a null stream are ignored, and no ports gives
        /// false.
        /// </summary>
        public bool IsExplicitStreamOnInPortsPresent()
        {
            Stream first = null;
            bool different = false;

            Stream str;
            foreach (InPort inPort in inPorts)
            {
                str = inPort.CurrentToken.Stream;
                if (first == null)
                    first = str;
                else if (first != str && str != null)
                {
                    different = true;
                    break;
                }
            }
            return (first != null && !different);
        }

        /// <summary>
        /// Rejects and removes every buffered token whose index is below minIndex. The next node is
        /// saved before Remove, because removing a node unlinks it from the list.
        /// </summary>
        private void Cleanup()
        {
            LinkedListNode<Token> cur;
            LinkedListNode<Token> next;
            Token token;
            foreach (LinkedList<Token> actualYellowList in tokens)
            {
                cur = actualYellowList.First;
                while (cur != null)
                {
                    next = cur.Next;
                    token = cur.Value;
                    if (token.Index < minIndex)
                    {
                        actualYellowList.Remove(cur);
                        // index zu alt, weltfremd; melden
                        OnRejection(token);
                    }
                    cur = next;
                }
            }
        }

        /// <summary>
        /// Rejects every buffered token, port by port from front to back, then restores the initial
        /// index bounds and stream.
        /// </summary>
        private void Reset()
        {
            Token first;
            foreach (LinkedList<Token> actualYellowList in tokens)
            {
                while (actualYellowList.Count > 0)
                {
                    first = actualYellowList.First.Value;
                    OnRejection(first);
                    actualYellowList.RemoveFirst();
                }
            }
            minIndex = 0;
            maxIndex = -1;
            lastStream = null;
        }
    }
}
