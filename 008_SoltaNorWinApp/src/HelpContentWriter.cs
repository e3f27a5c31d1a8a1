/*
 * Builds help material for node types from the node factory's catalogue. HelpContentWriter reads
 * the factory's map from slash-separated group names to node types when it is constructed, and
 * GroupNode and TypeNode give the shape of that tree: groups hold children, and types are the
 * leaves. NodeHelpFileGenerator creates one instance of a node type, derives that type's help file
 * path from the configured help directory, and writes an XML description of its caption, group,
 * description and ports. The instance is created once in the constructor, and both later methods
 * read from it.
 */
using Path = System.IO.Path;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;

using SoltaNor.Core;
using SoltaNor.Persistence;

namespace SoltaNor.WinApp
{
	/// <summary>
	/// Keeps the node factory whose group-to-types map the constructor reads while building the
	/// tree.
	/// </summary>
	internal class HelpContentWriter
	{
		private readonly NodeFactory nodeFactory;
		
		public HelpContentWriter(NodeFactory nodeFactory)
		{
			this.nodeFactory = nodeFactory;
			BuildTree();
		}

		private void BuildTree()
		{
		    IDictionary<string, List<Type>> types = nodeFactory.NodeIDsByGroup;
		    GroupNode rootNode = new GroupNode(null, "root", "root");
		    foreach (KeyValuePair<string, List<Type>> e in types)
		    {
		        
		    }
		}

		private void BuildTreeStep(GroupNode root, IDictionary<string, List<Type>> groups,
		    int level)
		{
		    foreach (KeyValuePair<string, List<Type>> e in groups)
		    {
		        string groupName = e.Key;
		        string[] pathElements = GetPathElements(groupName);
		        if (pathElements.Length >= level && pathElements.Length == level)
		        {
		            List<Type> nodeTypes = e.Value;
		            
		        }
		    }
		}

		/// <summary>
		/// Splits on '/' only: "Math/Trig" gives {"Math", "Trig"}, a name without '/' gives one
		/// element, and an empty name gives a single empty element.
		/// </summary>
		private string[] GetPathElements(string groupName)
		{
		    return groupName.Split(new char[] {'/'});
		}

		/// <summary>
		/// Base for tree entries. IsLeaf lets callers tell groups from types before casting, as
		/// GroupNode.Contains does.
		/// </summary>
		abstract class TreeNode
		{
		    public abstract bool IsLeaf
		    {
		        get;
		    }
		}

		/// <summary>
		/// Inner tree node holding its parent (null for the root), its full slash path and its last
		/// segment, plus its children in insertion order. Enumeration yields direct children only.
		/// </summary>
		class GroupNode : TreeNode, IEnumerable<TreeNode>
		{
		    public GroupNode Parent { get; private set; }
		    public string FullName { get; private set; }
            public string Name { get; private set; }
		    private readonly List<TreeNode> childs = new List<TreeNode>();

            public GroupNode(GroupNode parent, string fullName, string name)
		    {
		        Parent = parent;
                FullName = fullName;
                Name = name;
            }

            public override bool IsLeaf
            {
                get { return false; }
            }

    		public void AddChild(TreeNode treeNode)
    		{
    		    childs.Add(treeNode);
    		}
    
    		public int ChildCount
    		{
    		    get { return childs.Count; }
    		}
    
    		/// <summary>
    		/// Compares only the Name of direct group children, case-sensitively, and skips type
    		/// leaves without recursing. A child group named "Trig" matches "Trig" but not
    		/// "Math/Trig".
    		/// </summary>
    		public bool Contains(string groupName)
    		{
    		    foreach (TreeNode child in childs)
    		    {
    		        if (!child.IsLeaf)
    		        {
                        GroupNode group = (GroupNode) child;
                        if (group.Name.Equals(groupName))
                        {
                            return true;
                        }    		            
    		        }
    		    }
    
    		    return false;
    		}

            #region Container Interfaces

            public IEnumerator<TreeNode> GetEnumerator()
            {
                return childs.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return childs.GetEnumerator();
            }

            #endregion
		}

		/// <summary>
		/// Leaf entry that pairs a node type with the group containing it.
		/// </summary>
		class TypeNode : TreeNode
		{
		    public GroupNode Parent { get; private set; }
		    public Type NodeType { get; private set; }
		    /// <summary>
		    /// Read again from the type's attribute on each access and not cached.
		    /// </summary>
		    public NodeInfoAttribute NodeTypeInfo
		    {
		        get { return NodeInfoAttribute.FromNode(NodeType); }
		    }

		    public TypeNode(GroupNode parent, Type nodeType)
			{
				Parent   = parent;
				NodeType = nodeType;
			}

			public override bool IsLeaf
			{
				get { return true; }
			}
		}
	}
	
	internal class NodeHelpFileGenerator
	{
        /// <summary>
        /// Node for that the help file will be created
        /// </summary>
        private readonly INode node;

	    /// <summary>
	    /// The type must have a public parameterless constructor and implement INode, because the
	    /// instance is created through that constructor and cast to INode.
	    /// </summary>
	    public NodeHelpFileGenerator(Type nodeType)
	    {
	        ConstructorInfo ci = nodeType.GetConstructor(new Type[0]);
	        this.node = (INode)ci.Invoke(new object[0]);
	    }

        /// <summary>
        /// Returns null when no help directory is configured. Otherwise it gives
        /// HelpPath/nodes/&lt;full type name&gt;.xml, so type Demo.Adder under "help" maps to
        /// help/nodes/Demo.Adder.xml.
        /// </summary>
        public string GenerateHelpFilePath(GUICore core)
        {
            if (core.Runtime.Configuration.HelpPath == null)
            {
                return null;
            }
            string file = Path.Combine(core.Runtime.Configuration.HelpPath,
                "nodes");
            file = Path.Combine(file, node.GetType().FullName + ".xml");
            return file;
        }

        /// <summary>
        /// Creates or overwrites the file as indented UTF-8 with an XML declaration. CloseOutput
        /// makes Close at the end also release the file.
        /// </summary>
        public void WriteFile(string file)
        {
            XmlWriterSettings xws       = new XmlWriterSettings();
            xws.Encoding                = System.Text.Encoding.UTF8;
            xws.ConformanceLevel        = ConformanceLevel.Document;
            xws.OmitXmlDeclaration      = false;
            xws.Indent                  = true;
            xws.IndentChars             = "  "; // 2 Spaces
            xws.NewLineChars            = Environment.NewLine;
            xws.NewLineOnAttributes     = false;
            xws.CloseOutput             = true;
            XmlWriter xw                = XmlWriter.Create(file, xws);
            xw.WriteStartDocument();
            // The stylesheet href is resolved relative to the written file's folder.
            xw.WriteProcessingInstruction("xml-stylesheet", "href=\"../../xml/stylesheet/description.xslt\" " +
                "type=\"text/xsl\"");
            xw.WriteStartElement("node", Xml.NS_d);
            xw.WriteAttributeString("type", node.GetType().FullName);
            xw.WriteAttributeString("assembly", node.GetType().Assembly.GetName().Name);
            xw.WriteElementString("caption", Xml.NS_d, node.TypeCaption);
            xw.WriteElementString("group", Xml.NS_d, node.TypeGroup);
            xw.WriteElementString("description", Xml.NS_d, node.TypeDescription);
            xw.WriteStartElement("inPorts", Xml.NS_d);
            // Writes one port element per input port, with its name attribute and each type the
            // port accepts.
            foreach (InPort port in node.GetChildrenByType<InPort>())
            {
                xw.WriteStartElement("port", Xml.NS_d);
                xw.WriteAttributeString("name", port.Name);
                foreach (Type type in port.SupportedTypes)
                {
                    xw.WriteElementString("type", type.FullName);    
                }
                xw.WriteElementString("description", Xml.NS_d, "TODO: " + "Eingangs-Beschreibung");
                xw.WriteEndElement();
            }
            xw.WriteEndElement();
            xw.WriteStartElement("outPorts", Xml.NS_d);
            foreach (OutPort port in node.GetChildrenByType<OutPort>())
            {
                xw.WriteStartElement("port", Xml.NS_d);
                xw.WriteAttributeString("name", port.Name);
                // An output port has at most one type, and the type element is left out when that
                // type is null.
                Type type = port.SupportedType;
                if (type != null)
                {
                    xw.WriteElementString("type", Xml.NS_d, type.FullName);
                }
                xw.WriteElementString("description", Xml.NS_d, "TODO: " + "Ausgangs-Beschreibung");
                xw.WriteEndElement();
            }
            xw.WriteEndElement();
            xw.WriteElementString("helpText", Xml.NS_d, "TODO: " + "Beschreiben Sie hier die Funktion des Knotens!");
            xw.WriteElementString("customArea", Xml.NS_d, "TODO: " + "Beschreiben Sie hier die grafische Darstellung des Knotens!");
            xw.WriteEndElement();
            xw.WriteEndDocument();
            xw.Close();
        }
	}
}
