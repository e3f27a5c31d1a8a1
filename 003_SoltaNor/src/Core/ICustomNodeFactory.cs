using System.Collections.Generic;

namespace SoltaNor.Core {

    /// <summary>
    /// The <see cref="ICustomNodeFactory"/> interface defines the functionaliy
    /// for node instation, that the <see cref="INodeType"/> class uses.
    /// </summary>
    public interface ICustomNodeFactory {

        /// <summary>
        /// Gets all declared nodes types
        /// made available by this <see cref="ICustomNodeFactory"/> instance.
        /// </summary>
        /// <returns>A <see cref="IEnumerable{CustomNodeFactoryVariation}"/>.</returns>
        IEnumerable<CustomNodeFactoryVariation> GetVariations();

        /// <summary>
        /// Initializes a new instance of a node type defined in the factory
        /// to the corresponding <paramref name="variation"/>.
        /// </summary>
        /// <param name="variation">The variation, that defines the node factory to be used.</param>
        /// <returns>A new instance of node type defined by <paramref name="variation"/>.</returns>
        INode CreateNode(CustomNodeFactoryVariation variation);
    }
}
