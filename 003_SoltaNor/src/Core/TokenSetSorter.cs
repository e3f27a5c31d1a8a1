using System;
using System.Collections.Generic;
using SoltaNor.Model;

namespace SoltaNor.Core
{
    public class TokenSetRejectionEventArgs : EventArgs
    {
        public readonly TokenSet tokenSet;

        public TokenSetRejectionEventArgs(TokenSet tokenSet)
        {
            this.tokenSet = tokenSet;
        }
    }

    /// <summary>
    /// Buffers the TokenSets of one stream, ordered by IndexOfSet. It releases them strictly in
    /// sequence, starting from NextTargetIndex.
    /// </summary>
    public class TokenSetSorter
    {
        private readonly LinkedList<TokenSet> list;
        private int maxLength;
        private Stream lastStream = null;
        private long nextTargetIndex = 0;

        /// <summary>
        /// Null while there are no handlers.
        /// </summary>
        private List<EventHandler<TokenSetRejectionEventArgs>> rejectionHandler;

        public event EventHandler<TokenSetRejectionEventArgs> Rejection
        {
            add
            {
                if (this.rejectionHandler == null)
                {
                    this.rejectionHandler = new List<EventHandler<TokenSetRejectionEventArgs>>();
                }
                this.rejectionHandler.Add(value);
            }
            remove
            {
                this.rejectionHandler.Remove(value);
                if (this.rejectionHandler.Count == 0)
                {
                    this.rejectionHandler = null;
                }
            }
        }

        /// <summary>
        /// Handlers run in subscription order on the calling thread.
        /// </summary>
        protected void OnRejection(TokenSet tokenSet)
        {
            if (this.rejectionHandler != null)
            {
                TokenSetRejectionEventArgs args = new TokenSetRejectionEventArgs(tokenSet);
                foreach (EventHandler<TokenSetRejectionEventArgs> listener in this.rejectionHandler.ToArray())
                {
                    listener(this, args);
                }
            }
        }

        public TokenSetSorter(int maxLength)
        {
            list = new LinkedList<TokenSet>();
            this.maxLength = maxLength;
        }

        /// <summary>
        /// Maximale Anzahl an TokenSets, die in der internen Liste vorgehalten werden soll.
        /// Wird diese Anzahl überschritten, werden die TokenSets mit der kleinsten Index-Nr. zurückgewiesen.
        /// </summary>
        public int MaxLength
        {
            get { return maxLength; }
            set
            {
                this.maxLength = value;
                Cleanup();
            }
        }

        public long NextTargetIndex
        {
            get { return nextTargetIndex; }
        }

        /// <summary>
        /// Drops the lowest-index sets until Count is at most maxLength, then moves the target to
        /// the first remaining set so the gap is skipped. For example, with maxLength 2, sets 3, 5
        /// and 6 and target 2, set 3 is rejected and the target becomes 5.
        /// </summary>
        private void Cleanup()
        {
            bool rejected = false;
            int excess = list.Count - maxLength;
            for (int i = 0; i < excess; i++)
            {
                TokenSet tokenSet = list.First.Value;
                list.RemoveFirst();
                OnRejection(tokenSet);
                rejected = true;
            }
            if (rejected)
            {
                this.nextTargetIndex = list.First.Value.IndexOfSet;
            }
        }

        /// <summary>
        /// Fügt ein TokenSet in die interne Liste von TokenSets ein. Das Token Set wird dabei sortiert an der richtigen Stelle eingefügt,
        /// so dass der Index-Wert (TokenSet.Index) des ersten Elements in der Liste immer der kleinst-mögliche ist.
        /// </summary>
        /// <param name="tokenSet">Das einzufügende TokenSet.</param>
        public void Insert(TokenSet tokenSet)
        {
            // setze Stream falls noch nicht gesetzt
            if (tokenSet.StreamOfSet != lastStream)
            {
                // A set from another stream restarts the sorter at index 0. Sets still buffered
                // for the old stream are dropped without a Rejection event.
                lastStream = tokenSet.StreamOfSet;
                nextTargetIndex = 0;
                list.Clear();
                list.AddLast(tokenSet);
                return;
            }
            // Sicherheitscheck: War eingefügtes Element von vornherein das Kleinste?
            if (tokenSet.IndexOfSet < nextTargetIndex)
            {
                // gebe es zurück, da zu alt
                OnRejection(tokenSet);
                // A set below the target was already delivered or skipped, so it is rejected
                // rather than buffered.
                return;
            }

            // Suche nach der ersten Stelle, an der der Index den des gegebenen Sets überschreitet.
            long index = tokenSet.IndexOfSet;
            // Stops at the first set whose index is not smaller, so a new set goes in front of any
            // sets with an equal index.
            LinkedListNode<TokenSet> node = list.First;
            while (node != null && node.Value.IndexOfSet < index)
            {
                node = node.Next;
            }
            if (node != null)
            {
                list.AddBefore(node, tokenSet);
            }
            else
            {
                list.AddLast(tokenSet);
            }
            // Cleanup falls zu voll
            if (list.Count > maxLength)
            {
                Cleanup();
            }
        }

        /// <summary>
        /// Fragt ab, ob der nächster Satz "Tokens" komplett ist.
        /// </summary>
        /// <returns><c>Wahr</c>, wenn der nächste Satz komplett ist oder <c>Falsch</c>, wenn nicht.</returns>
        public bool HasNext()
        {
            // A missing index blocks delivery until that set arrives or Cleanup skips past it.
            return list.Count > 0 && list.First.Value.IndexOfSet == nextTargetIndex;
        }

        /// <summary>
        /// Entfernt den Satz "Tokens" zur nächsten Verarbeitung.
        /// </summary>
        /// <returns>Den nächsten Satz "Tokens"</returns>
        public TokenSet RemoveNext()
        {
            if (list.Count > 0)
            {
                TokenSet retVal = list.First.Value;
                if (retVal.IndexOfSet == nextTargetIndex)
                {
                    list.RemoveFirst();
                    // Exactly one step, so the next set must carry the following index.
                    nextTargetIndex++;
                    return retVal;
                }
            }
            throw new InvalidOperationException("Es ist kein nächstes TokenSet verfügbar.");
        }

    }
}
