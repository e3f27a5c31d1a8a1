/*
 * A class-level attribute that names a node's group and builds its NodeInfoAttribute by delegating
 * to the NodeInfoResourceClassAttribute on the node type's assembly, when there is one.
 */
using System;

namespace SoltaNor.Core {
    [AttributeUsage(AttributeTargets.Class)]
    public class ResourceNodeInfoAttribute : Attribute {
        private readonly string groupName;

        public ResourceNodeInfoAttribute(string groupName) {
            this.groupName = groupName;
        }

        public NodeInfoAttribute GetNodeInfo(Type nodeType) {

            // Wurde im Node-Assembly eine geeignete Ressourcen-Klasse gefunden?
            var attributes =
                nodeType.Assembly.GetCustomAttributes(
                    typeof(NodeInfoResourceClassAttribute), false);

            // Without a resource class the node gets its type name with a single # prefix, unlike
            // the ## used for missing keys. Taking attributes[0] suffices because the resource
            // attribute allows only one per assembly.
            if (attributes.Length == 0) {
                return new NodeInfoAttribute("#" + nodeType.Name);
            }

            var rcAttribute = (NodeInfoResourceClassAttribute)attributes[0];
            return rcAttribute.GetNodeInfo(nodeType, groupName);
        }
    }
}
