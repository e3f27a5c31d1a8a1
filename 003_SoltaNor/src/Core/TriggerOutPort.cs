namespace SoltaNor.Core
{
    /// <summary>
    /// Out-port "triggerOut" that tells following nodes a node has done its work.
    /// </summary>
    public class TriggerOutPort : OutPort
    {
        public TriggerOutPort(INode parent)
            : base(parent, "triggerOut", typeof(ControlTrigger))
        {
        }

        /// <summary>
        /// Sends a trigger in the stream and at the index of the given token set.
        /// </summary>
        public void Trigger(TokenSet ts)
        {
            UpdateToken(ControlTrigger.Instance, ts.StreamOfSet, ts.IndexOfSet);
        }
    }
}
