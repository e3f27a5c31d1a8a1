using SoltaNor.Persistence;

namespace SoltaNor.Core {

    /// <summary>
    /// This interface marks nodes, which have a value object
    /// attached and are therefore storable.
    /// </summary>
    public interface IAttachmentNode : INode, IStorable {

        /// <summary>
        /// This property contains the value object, the node can store on his own
        /// by implementing <see cref="IStorable"/>.
        /// </summary>
        object Attachment { get; }
    }
}
