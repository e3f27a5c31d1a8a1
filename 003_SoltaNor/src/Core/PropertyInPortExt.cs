/*
 * Mirrors an in-port's token into a property of the port's parent: AfterAttaching subscribes to
 * CurrentTokenChanged only when the port is an InPort, each valid token's value is then written
 * through reflection, and AfterDetaching removes the subscription. The storage members do nothing.
 */
using System;
using System.Reflection;
using SoltaNor.Model;
using SoltaNor.Persistence;

namespace SoltaNor.Core
{
    internal class PropertyInPortExt : IExtension<IPort>, IStorable
    {

        public const string EXT_ID = "DNCore:PropertyInPort";

        private readonly PropertyInfo property;
        private InPort port;

        public PropertyInPortExt(PropertyInfo property)
        {
            this.property = property;
        }

        /// <summary>
        /// Tokens in any state other than Valid leave the property unchanged; SetValue gets no
        /// index arguments.
        /// </summary>
        private void Port_CurrentTokenUpdate(object sender, EventArgs e)
        {
            Token token = port.CurrentToken;
            if (token.State == TokenState.Valid)
            {
                property.SetValue(port.Parent, port.CurrentToken.Value, null);
            }
        }

        #region IExtension<IPort> Members

        public string Id { get { return EXT_ID; } }

        public void AfterAttaching(IPort p)
        {
            if (p is InPort)
            {
                port = (InPort)p;
                port.CurrentTokenChanged += Port_CurrentTokenUpdate;
            }
        }

        public void AfterDetaching(IPort p)
        {
            // Only the port stored by AfterAttaching is unsubscribed, so detaching any other port
            // leaves the subscription in place.
            if (p == port)
            {
                port.CurrentTokenChanged -= Port_CurrentTokenUpdate;
                port = null;
            }
        }
        #endregion

        #region IStorable Members

        public void OnStore(IPropertyWriter pw)
        {
        }

        public void OnRestore(IPropertyReader pr)
        {
        }

        public void AfterRestoring()
        {
        }

        public bool IsUsingStorage { get { return false; } }
        #endregion
    }
}
