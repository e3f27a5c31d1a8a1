using SoltaNor.Persistence;
using System.Xml.Serialization;
using SoltaNor.Model;

namespace SoltaNor.Core
{
    /// <summary>
    /// Describes a variation of a custom node factory that shall 
    /// be returned by <see cref="CustomNodeFactory.CreateNode"/>.
    /// </summary>
    public class CustomNodeFactoryVariation
    {
        /// <summary>
        /// Gets the caption that shall be returned by <see cref="CustomNodeFactory.Caption"/>.
        /// </summary>
        public string Caption { private set; get; }

        /// <summary>
        /// Constructs a new <see cref="CustomNodeFactoryVariation"/>.
        /// </summary>
        /// <param name="caption">The caption to use for this variation.</param>
        public CustomNodeFactoryVariation(string caption)
        {
            // The caption is stored unchanged, and null is accepted.
            Caption = caption;
        }
    }
}
