namespace SoltaNor.Core
{
    /// <summary>
    /// In-port "trigger" that releases a node's work: the node works only on a new token on it.
    /// </summary>
    public class TriggerInPort : InPort
    {
        public TriggerInPort(INode parent)
            : base(parent, "trigger")
        {
        }

        /// <summary>
        /// True when the token taken for this activation is new and not NotSet.
        /// </summary>
        public bool IsWorkingAllowed
        {
            get { return IsCurrentTokenNew && CurrentToken.State != TokenState.NotSet; }
        }
    }
}
