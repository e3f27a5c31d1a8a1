/*
 * Base for nodes that receive streams of tokens and hand them to the subclass's Work(TokenSet) in
 * one of three synchronization modes. In No mode, each activation builds one TokenSet from the
 * node. In IndexGroup, a TokenSynchronizer over the synced in-ports groups incoming tokens into
 * queued TokenSets, and IndexGroupAndSort also passes those sets through a TokenSetSorter. The
 * mode setter and RegisterStreamInPorts create and drop the synchronizer and sorter so they exist
 * exactly when the mode needs them, and their rejections surface as the node's TokenRejected and
 * TokenSetRejected events.
 */
using System;
using System.Collections.Generic;
using SoltaNor.Persistence;

namespace SoltaNor.Core
{
    public abstract class StreamNode : Node
    {
        #region Variables

        /// <summary>
        /// Window sizes given to the synchronizer and the sorter when they are created, and pushed
        /// to live ones by the IndexSyncWindow and IndexSortWindow setters.
        /// </summary>
        private int indexSyncWindow = 32;
        private int indexSortWindow = 32;
        /// <summary>
        /// Null unless the current mode needs them. Work() relies on sync being present in both
        /// index modes and on sort being present in IndexGroupAndSort.
        /// </summary>
        private TokenSynchronizer sync = null;
        private TokenSetSorter sort = null;

        /// <summary>
        /// Subclasses opt in through the protected setter. Until then the mode stays No and the
        /// SynchronizationMode setter throws.
        /// </summary>
        private bool isSyncModeChangeable = false;
        private SynchronizationMode syncMode = SynchronizationMode.No;
        /// <summary>
        /// Null means every in-port takes part in synchronization. Otherwise only these ports do,
        /// and Work() fills in the others.
        /// </summary>
        private InPort[] syncedInPorts = null;

        /// <summary>
        /// Each list is created on the first add and set back to null when its last handler is
        /// removed, so null means there are no subscribers.
        /// </summary>
        private List<EventHandler<TokenSetRejectionEventArgs>> tokenSetRejectedHandler = null;
        private List<EventHandler<TokenRejectionEventArgs>> tokenRejectedHandler = null;

        #endregion

        #region Public methods and properties

        /// <summary>
        /// Processes a set of tokens.
        /// </summary>
        public abstract void Work(TokenSet ts);

        /// <summary>
        /// Occurs when a token set is rejected by the sorter.
        /// </summary>
        public event EventHandler<TokenSetRejectionEventArgs> TokenSetRejected
        {
            add
            {
                if (tokenSetRejectedHandler == null)
                {
                    tokenSetRejectedHandler = new List<EventHandler<TokenSetRejectionEventArgs>>();
                }
                tokenSetRejectedHandler.Add(value);
            }
            remove
            {
                tokenSetRejectedHandler.Remove(value);
                if (tokenSetRejectedHandler.Count == 0)
                {
                    tokenSetRejectedHandler = null;
                }
            }
        }

        /// <summary>
        /// Raises the TokenSetRejected event for the given token set.
        /// </summary>
        protected void OnTokenSetRejected(TokenSet tokenSet)
        {
            if (tokenSetRejectedHandler != null)
            {
                TokenSetRejectionEventArgs args = new TokenSetRejectionEventArgs(tokenSet);
                // Handlers run in subscription order. A handler that adds or removes a subscriber
                // during this loop changes the list but not the copy being enumerated.
                foreach (EventHandler<TokenSetRejectionEventArgs> handler in tokenSetRejectedHandler.ToArray())
                {
                    handler(this, args);
                }
            }
        }

        /// <summary>
        /// Occurs when a token is rejected by the synchronizer.
        /// </summary>
        public event EventHandler<TokenRejectionEventArgs> TokenRejected
        {
            add
            {
                if (tokenRejectedHandler == null)
                {
                    tokenRejectedHandler = new List<EventHandler<TokenRejectionEventArgs>>();
                }
                tokenRejectedHandler.Add(value);
            }
            remove
            {
                tokenRejectedHandler.Remove(value);
                if (tokenRejectedHandler.Count == 0)
                {
                    tokenRejectedHandler = null;
                }
            }
        }

        /// <summary>
        /// Raises the TokenRejected event for the given token.
        /// </summary>
        protected void OnTokenRejected(Token token)
        {
            if (tokenRejectedHandler != null)
            {
                TokenRejectionEventArgs args = new TokenRejectionEventArgs(token);
                // Adding or removing a subscriber inside a handler changes the list, not the copy
                // being enumerated.
                foreach (EventHandler<TokenRejectionEventArgs> handler in tokenRejectedHandler.ToArray())
                {
                    handler(this, args);
                }
            }
        }

        /// <summary>
        /// Registers the given inPorts as synced inPorts
        /// </summary>
        public void RegisterStreamInPorts(params InPort[] inPorts)
        {
            // The synchronizer receives its port list only when it is constructed, so both helpers
            // are dropped and rebuilt for the current mode. Token sets still queued in the old
            // ones are discarded with them.
            syncedInPorts = inPorts;
            if (sort != null)
            {
                DisposeSorter();
            }

            if (sync != null)
            {
                DisposeSynchronizer();
            }

            if (syncMode == SynchronizationMode.IndexGroup || syncMode == SynchronizationMode.IndexGroupAndSort)
            {
                InitSynchronizer();
            }

            if (syncMode == SynchronizationMode.IndexGroupAndSort)
            {
                InitSorter();
            }
        }

        /// <summary>
        /// Registers the inPorts with the given names as synced inPorts
        /// </summary>
        public void RegisterStreamInPorts(params string[] inPortNames)
        {
            List<InPort> ins = new List<InPort>();
            foreach (string iname in inPortNames)
            {
                // The indexer result is cast, so a name that resolves to a port that is not an
                // InPort throws InvalidCastException.
                ins.Add((InPort)this[iname]);
            }
            syncedInPorts = ins.ToArray();
            if (sort != null)
            {
                DisposeSorter();
            }

            if (sync != null)
            {
                DisposeSynchronizer();
            }

            if (syncMode == SynchronizationMode.IndexGroup || syncMode == SynchronizationMode.IndexGroupAndSort)
            {
                InitSynchronizer();
            }

            if (syncMode == SynchronizationMode.IndexGroupAndSort)
            {
                InitSorter();
            }
        }


        public bool IsSynchronizationModeChangeable
        {
            get { return isSyncModeChangeable; }
            protected set { isSyncModeChangeable = value; }
        }

        public SynchronizationMode SynchronizationMode
        {
            get { return syncMode; }
            set
            {
                // Throws for nodes whose subclass never enabled mode changes; OnRestore checks the
                // flag first to avoid this.
                if (!isSyncModeChangeable)
                {
                    throw new System.InvalidOperationException(Properties.Resources.StreamNode_SyncModeNotChangeable);
                }

                // Setting the current mode again does nothing, so the live synchronizer, the
                // sorter and their queued sets survive.
                if (syncMode != value)
                {
                    syncMode = value;
                    switch (syncMode)
                    {
                        case SoltaNor.Core.SynchronizationMode.No:
                            if (sort != null)
                            {
                                DisposeSorter();
                            }
                            if (sync != null)
                            {
                                DisposeSynchronizer();
                            }
                            break;

                        // Moving down from IndexGroupAndSort drops only the sorter, losing any
                        // sets still inside it; the synchronizer and its queue are kept.
                        case SoltaNor.Core.SynchronizationMode.IndexGroup:
                            if (sort != null)
                            {
                                DisposeSorter();
                            }
                            if (sync == null)
                            {
                                InitSynchronizer();
                            }
                            break;

                        // Moving up from IndexGroup keeps the existing synchronizer and its queue
                        // and only adds a sorter.
                        case SoltaNor.Core.SynchronizationMode.IndexGroupAndSort:
                            if (sync == null)
                            {
                                InitSynchronizer();
                            }
                            if (sort == null)
                            {
                                InitSorter();
                            }
                            break;
                    }
                }
            }
        }

        public int IndexSyncWindow
        {
            get { return indexSyncWindow; }

            set
            {
                indexSyncWindow = value;
                // A live synchronizer gets the new window at once. Otherwise the value is used the
                // next time InitSynchronizer runs.
                if (sync != null) sync.IndexSyncWindow = indexSyncWindow;
            }
        }

        public int IndexSortWindow
        {
            get { return indexSortWindow; }

            set
            {
                indexSortWindow = value;
                // Same rule for the sorter, whose window is its MaxLength.
                if (sort != null) sort.MaxLength = indexSortWindow;
            }
        }

        /// <summary>
        /// Hands a new Token to the nodes Work() method.
        /// Process depends on the SynchronizationMode.
        /// </summary>
        public override void Work()
        {
            // A mandatory in-port that is not connected must hold a value (e.g. one typed in)
            // before the node works.
            foreach (InPort iport in this.InPorts)
            {
                if (iport.IsMandatory && !iport.IsConnected() && iport.CurrentToken.State == TokenState.NotSet) return;
            }
            // At most one TokenSet reaches Work(TokenSet) per activation. When more are waiting,
            // Reactivate is set so that later activations take the rest.
            switch (syncMode)
            {
                case SynchronizationMode.No:
                    // Standartmethode, keine besondere synchronisation -> ein token pro aktivierung! whatever.
                    Work(new TokenSet(this));
                    break;
                case SynchronizationMode.IndexGroup:
                    // Three cases. Queued sets are served first, one per activation. Otherwise an
                    // explicit stream on the ports makes the synchronizer process the activation.
                    // With neither, one TokenSet is built as in No mode.
                    if (0 < sync.Queue.Count)
                    {
                        /* Token versuchen aus dem Synchro holen und deren TokenSets (für kompletten Knoten)
                         * weiterverarbeiten.
                         */
                        if (this.syncedInPorts == null)
                        {
                            Work(sync.Queue.Dequeue());
                        }
                        else
                        {
                            TokenSet ts = sync.Queue.Dequeue();
                            // Only some in-ports were given to the synchronizer, so each port
                            // missing from the set is added with its current token, and
                            // Work(TokenSet) can read every in-port by name. Ports already in the
                            // set keep their synchronized token.
                            foreach (InPort iport in this.InPorts)
                            {
                                string iname = iport.Name;
                                if (!ts.ContainsKey(iname)) ts.Add(iname, iport.CurrentToken, false);
                            }
                            Work(ts);
                        }
                        this.Reactivate = true; // reactivate to clear queue
                    }
                    else if (sync.IsExplicitStreamOnInPortsPresent())
                    {
                        // Any TokenSets the synchronizer completes here appear in sync.Queue, and
                        // the reactivation then serves them through the first branch.
                        sync.ProcessActivation();
                        if (0 < sync.Queue.Count)
                        {
                            this.Reactivate = true; // reactivate to fetch first ts
                        }
                    }
                    else
                    {
                        // Standartmethode, kein flow in streamports -> ein token pro aktivierung! whatever.
                        Work(new TokenSet(this));
                    }
                    break;
                // Every set the synchronizer has queued is moved into the sorter first, so the
                // sorter, not arrival order, picks the next set handed out. Sets the sorter
                // rejects reach subscribers as TokenSetRejected.
                case SynchronizationMode.IndexGroupAndSort:
                    while (sync.Queue.Count > 0) sort.Insert(sync.Queue.Dequeue());
                    if (sort.HasNext())
                    {
                        /* Token versuchen aus dem Synchro holen und deren TokenSets (fPer Node Arbeitsmode),
                         * in SortedSet pushen. Und anschließend erstes TokenSet
                         * weiterverarbeiten.
                         */
                        if (this.syncedInPorts == null)
                        {
                            Work(sort.RemoveNext());
                        }
                        else
                        {
                            TokenSet ts = sort.RemoveNext();
                            foreach (InPort iport in this.InPorts)
                            {
                                string iname = iport.Name;
                                if (!ts.ContainsKey(iname)) ts.Add(iname, iport.CurrentToken, false);
                            }
                            Work(ts);
                        }
                        this.Reactivate = true; // reactivate to clear queue
                    }
                    else if (sync.IsExplicitStreamOnInPortsPresent())
                    {
                        // New sets wait in sync.Queue until the next activation moves them into
                        // the sorter.
                        sync.ProcessActivation();
                        if (0 < sync.Queue.Count)
                        {
                            this.Reactivate = true; // reactivate to fetch first ts
                        }
                    }
                    else
                    {
                        // Standartmethode, kein flow in streamports -> ein token pro aktivierung! whatever.
                        Work(new TokenSet(this));
                    }
                    break;
            }
        }

        public override void OnStore(IPropertyWriter pw)
        {
            base.OnStore(pw);
            // The mode is written even for nodes that cannot change mode; OnRestore then ignores
            // it.
            pw.WritePropertyEnum("syncMode", this.SynchronizationMode);
        }

        public override void OnRestore(IPropertyReader pr)
        {
            base.OnRestore(pr);
            // Restoring through the property setter would throw on a node that cannot change mode.
            // On other nodes the setter rebuilds the synchronizer and sorter for the restored
            // mode, and a missing key keeps the current mode.
            if (isSyncModeChangeable)
            {
                if (pr.ContainsProperty("syncMode"))
                {
                    this.SynchronizationMode = pr.ReadPropertyAsEnum<SynchronizationMode>("syncMode", SynchronizationMode.No);
                }
            }
        }

        #endregion

        #region Private methods

        private void InitSynchronizer()
        {
            // Falls back to all in-ports when none were registered. The window is fixed at
            // creation and can be changed afterwards only through IndexSyncWindow.
            this.sync = new TokenSynchronizer((syncedInPorts == null) ? InPorts : syncedInPorts, indexSyncWindow);
            sync.Rejection += new EventHandler<TokenRejectionEventArgs>(sync_Rejection);
        }

        void sync_Rejection(object sender, TokenRejectionEventArgs e)
        {
            // Re-raises the synchronizer's rejection with this node as the sender.
            OnTokenRejected(e.token);
        }
        
        private void DisposeSynchronizer()
        {
            // A new delegate for the same instance method compares equal to the one that was
            // added, so this unsubscribes it and the discarded synchronizer no longer calls back
            // into the node.
            sync.Rejection -= new EventHandler<TokenRejectionEventArgs>(sync_Rejection);
            this.sync = null;
        }

        private void InitSorter()
        {
            sort = new TokenSetSorter(indexSortWindow);
            sort.Rejection += new EventHandler<TokenSetRejectionEventArgs>(sort_Rejection);
        }

        void sort_Rejection(object sender, TokenSetRejectionEventArgs e)
        {
            OnTokenSetRejected(e.tokenSet);
        }

        private void DisposeSorter()
        {
            // Same unsubscription as in DisposeSynchronizer; any sets still held by the sorter are
            // discarded with it.
            sort.Rejection -= new EventHandler<TokenSetRejectionEventArgs>(sort_Rejection);
            sort = null;
        }

        #endregion
    }
}
