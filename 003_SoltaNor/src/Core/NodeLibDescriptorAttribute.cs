using System;
using System.Reflection;

namespace SoltaNor.Core
{
    /// <summary>
    /// Gives information about the node lib descriptor of a library.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public class NodeLibDescriptorAttribute : Attribute
    {
        private readonly Type descriptorType;
        /// <summary>
        /// Stores only the method's name. Looking it up and calling it is left to the consumer.
        /// </summary>
        private readonly string initializeMethod; 

        /// <summary>
        /// Constructs a new instance of <see cref="NodeLibDescriptorAttribute"/>.
        /// </summary>
        /// <param name="descriptorType">The descriptor type of the lib.</param>
        /// <param name="initializeMethod">The name of the static and internal initialize method.</param>
        public NodeLibDescriptorAttribute(Type descriptorType, string initializeMethod)
        {
            this.descriptorType = descriptorType;
            this.initializeMethod = initializeMethod;
        }

        /// <summary>
        /// Gets the descriptor type.
        /// </summary>
        public Type DescriptorType { get { return descriptorType; } }

        /// <summary>
        /// Gets the initialize method type.
        /// </summary>
        public string InitializeMethod { get { return initializeMethod; } }
    }
}
