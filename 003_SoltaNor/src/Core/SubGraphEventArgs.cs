using System;
using SoltaNor.Core.Nodes;
namespace SoltaNor.Core
{
    /// <summary>
    /// Carries the subgraph node whose contents changed. The reference is fixed when the object is
    /// constructed.
    /// </summary>
    public class SubGraphEventArgs : EventArgs
    {
        #region Variables

        private readonly NSubGraph subGraphNode;

        #endregion

        #region Properties (Get)


        public NSubGraph SubGraph
        {
            get
            {
                return subGraphNode;
            }
        }

        #endregion

        #region Contructor

        /// <summary>
        /// Konstruktor um den EventArgs, bei Änderungen der Knoten bereitzustellen
        /// </summary>
        /// <param name="subGraphNode">Der GraphKnoten, der bekannt gibt, daß sich der Inhalt des Graphen geändert hat</param>
        public SubGraphEventArgs(NSubGraph subGraphNode)
            : base()
        {
            // Stored without a null check, so subscribers must handle a null SubGraph themselves.
            this.subGraphNode = subGraphNode;
        }

        #endregion
    }
}
