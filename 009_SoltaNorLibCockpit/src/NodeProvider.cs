/*
 * Declares six node types: trigger, directory, file, double, bool and string. Each is tagged with
 * the "Cockpit" resource node attribute and binds a CockpitSourceNode of one value type to a
 * matching cockpit extension. Every parameterless constructor creates its own extension instance.
 */
using SoltaNor.Ext.Cockpit;
using SoltaNor.Core;
using System.IO;

namespace SoltaNor.Lib.Cockpit
{
    [ResourceNodeInfo("Cockpit")]
    public class NTrigger : CockpitSourceNode<ControlTrigger>
    {
        /// <summary>
        /// TriggerCockpitExtension is typed on ControlTrigger, the same type argument this node
        /// uses.
        /// </summary>
        public NTrigger()
            : base(new TriggerCockpitExtension())
        {

        }
    }

    [ResourceNodeInfo("Cockpit")]
    public class NDirectory : CockpitSourceNode<DirectoryInfo>
    {
        public NDirectory()
            : base(new DirectoryCockpitExtension())
        {

        }
    }

    [ResourceNodeInfo("Cockpit")]
    public class NFile : CockpitSourceNode<FileInfo>
    {
        public NFile()
            : base(new FileCockpitExtension())
        {

        }
    }

    [ResourceNodeInfo("Cockpit")]
    public class NNumeric : CockpitSourceNode<double>
    {
        public NNumeric()
            : base(new NumericCockpitExtension())
        {

        }
    }

    [ResourceNodeInfo("Cockpit")]
    public class NBoolean : CockpitSourceNode<bool>
    {
        public NBoolean()
            : base(new BooleanCockpitExtension())
        {

        }
    }

    [ResourceNodeInfo("Cockpit")]
    public class NString : CockpitSourceNode<string>
    {
        public NString()
            : base(new StringCockpitExtension())
        {

        }
    }
}
