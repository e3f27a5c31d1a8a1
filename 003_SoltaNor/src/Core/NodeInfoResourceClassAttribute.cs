/*
 * An assembly-level attribute that points at a resource class and turns a node type plus a group
 * name into a localized NodeInfoAttribute. The constructor finds the class's static
 * ResourceManager and Culture properties once, by reflection. GetNodeInfo then reads both
 * properties on every call and looks up three keys built from the names.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace SoltaNor.Core {
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
    public class NodeInfoResourceClassAttribute : Attribute {
        private readonly PropertyInfo managerProp;
        private readonly PropertyInfo cultureProp;

        public NodeInfoResourceClassAttribute(Type resourceClass) {
            if (resourceClass == null) {
                throw new ArgumentNullException("resourceClass");
            }

            // Both public and non-public static members are searched, because resource classes
            // generated from .resx files usually declare these properties internal.
            managerProp = resourceClass.GetProperty(
                "ResourceManager", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
            cultureProp = resourceClass.GetProperty(
                "Culture", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
        }

        public ResourceManager ResourceManager {
            get { return (ResourceManager)managerProp.GetValue(null, new object[0]); }
        }

        public CultureInfo Culture {
            get { return (CultureInfo)cultureProp.GetValue(null, new object[0]); }
        }

        public NodeInfoAttribute GetNodeInfo(Type nodeType, string groupName) {
            ResourceManager rm = ResourceManager;
            CultureInfo c = Culture;
            string nodeName = nodeType.Name;

            // Keys follow a fixed scheme: for type Adder and group Math the lookups are
            // Adder_Caption, Group_Math and Adder_Description. A missing caption or group becomes
            // the name prefixed with ##, for example ##Adder.
            string nodeCaption =
                rm.GetString(nodeName + "_Caption", c) ?? "##" + nodeName;

            string localGroupName =
                rm.GetString("Group_" + groupName, c) ?? "##" + groupName;

            // A missing description falls back to a fixed English sentence, not to a marked name.
            string nodeDescription =
                rm.GetString(nodeName + "_Description", c) ?? "Description not found.";

            return new NodeInfoAttribute(nodeCaption, localGroupName, nodeDescription);
        }
    }
}
