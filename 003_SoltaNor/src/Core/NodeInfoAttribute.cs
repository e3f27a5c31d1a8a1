using System;
using SoltaNor.Properties;
using System.Reflection;

namespace SoltaNor.Core
{
    /// <summary>
    /// Stellt Informationen für einen Knotenpunkt bereit.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class NodeInfoAttribute : Attribute, IComparable<NodeInfoAttribute>
    {
        /// <summary>
        /// Caption is required. Group and description may be null.
        /// </summary>
        private readonly string caption;
        private readonly string group;
        private readonly string description;

        /// <param name="caption">Beschriftung des Knotens.</param>
        public NodeInfoAttribute(string caption)
        {
            if (caption == null)
            {
                throw new ArgumentNullException("caption");
            }

            this.caption = caption;
            this.group = null;
            this.description = null;
        }

        /// <param name="caption">Beschriftung des Knotens.</param>
        /// <param name="group">Gruppierung des Knotens.</param>
        public NodeInfoAttribute(string caption, string group)
        {
            if (caption == null)
            {
                throw new ArgumentNullException("caption");
            }

            this.caption = caption;
            this.group = group;
            this.description = null;
        }


        /// <param name="caption">Beschriftung des Knotens.</param>
        /// <param name="group">Gruppierung des Knotens.</param>
        /// <param name="description">Beschreibung des Knotens.</param>
        public NodeInfoAttribute(string caption, string group, string description)
        {
            if (caption == null)
            {
                throw new ArgumentNullException("caption");
            }

            this.caption = caption;
            this.group = group; 
            this.description = description;
        }

        /// <summary>
        /// Die Beschriftung des Knotens.
        /// </summary>
        public string Caption { get { return caption; } }

        /// <summary>
        /// Die Gruppierung des Knotens.
        /// </summary>
        public string Group { get { return group; } }

        /// <summary>
        /// Die Beschreibung des Knotens.
        /// </summary>
        public string Description { get { return description; } }

        /// <summary>
        /// Verwendet den Typ für des Knotens um die Knoten-Information herauszufinden.
        /// </summary>
        /// <param name="type">Typ des Knotens von <see cref="Node"/>.</param>
        /// <returns>Die Knoten-Information oder <c>null</c>.</returns>
        public static NodeInfoAttribute FromNode(Type type)
        {
            // Order of precedence: a direct NodeInfoAttribute wins, then StaticNodeInfoAttribute,
            // then ResourceNodeInfoAttribute; null if none is present. Attribute.IsDefined also
            // searches base classes here, so a node type can take its info from an ancestor.
            if (Attribute.IsDefined(type, typeof(NodeInfoAttribute)))
            {
                return (NodeInfoAttribute)Attribute.GetCustomAttribute(type, typeof(NodeInfoAttribute));
            }
            if (Attribute.IsDefined(type, typeof(StaticNodeInfoAttribute)))
            {
                StaticNodeInfoAttribute snia =
                    (StaticNodeInfoAttribute)Attribute.GetCustomAttribute(type, typeof(StaticNodeInfoAttribute));
                return snia.GetNodeInfo();
            }
            if (Attribute.IsDefined(type, typeof(ResourceNodeInfoAttribute)))
            {
                ResourceNodeInfoAttribute rnia =
                    (ResourceNodeInfoAttribute)Attribute.GetCustomAttribute(type, typeof(ResourceNodeInfoAttribute));
                // The resource variant receives the node type, while the static variant takes no
                // argument.
                return rnia.GetNodeInfo(type);
            }
            return null;
        }

        #region IComparable<NodeInfoAttribute> Member

        /// <summary>
        /// Vergleicht diese Instanz mit einer angegebenen Instanz und zeigt eine Ganzzahl an, 
        /// die angibt, ob diese Instanz vor oder gleich bzw. nach der angegebenen Instanz in der Sortierreihenfolge steht. 
        /// </summary>
        /// <param name="other">Ein weiteres Objekt, das in der Sortierreihenfolge mit diesem Objekt verglichen werden soll.</param>
        /// <returns>Eine vorzeichenbehaftete Ganzzahl, die die Beziehung dieser Instanz zum <paramref name="other"/>-Parameter angibt.
        ///     Wert Beschreibung 
        ///     Ein Wert kleiner als Null. Diese Instanz geht dem <paramref name="other"/>-Parameter in der Sortierreihenfolge voraus.
        ///     Null. Diese Instanz tritt in der Sortierreihenfolge an derselben Position wie der <paramref name="other"/>-Parameter auf.
        ///     Ein Wert größer als Null. Diese Instanz folgt dem <paramref name="other"/>-Parameter in der Sortierreihenfolge.
        /// </returns>
        public int CompareTo(NodeInfoAttribute other)
        {
            // Sorts by group first, then by caption. other must not be null.
            int retVal = CompareWithNull(group, other.group);
            if (retVal == 0)
            {
                return CompareWithNull(caption, other.Caption);
            }
            else
            {
                return retVal;
            }
        }

        #endregion

        /// <summary>
        /// Null sorts before any string. For example, (group null, "Z") comes before ("A", "A").
        /// Non-null strings use the culture-sensitive String.CompareTo.
        /// </summary>
        private int CompareWithNull(string s1, string s2)
        {
            if (s1 != null)
            {
                if (s2 != null)
                {
                    return s1.CompareTo(s2);
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if (s2 != null)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }
    }

    /// <summary>
    /// Das <see cref="InPortInfoAttribute"/>-Attribut gibt den Namen für einen In-Port bekannt. Der Name wird für das
    /// automatische Erstellen des In-Ports verwendet. Da der Name nur als Attribut zugrundeliegt muss er an der
    /// entsprechenden Stelle ebenfalls angegeben werden.
    /// </summary>
    /// <note type="caution">Für vom Nutzer leicht zu Übersehende Verweise auf den Port-Name muss die
    /// <see cref="InPortInfoAttribute.Name"/>-Eigenschaft verwendet werden.</note>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class InPortInfoAttribute : Attribute
    {
        private readonly string name;

        /// <summary>
        /// Erzeugt eine neue Instanz dieses Attributs.
        /// </summary>
        /// <param name="portName">
        /// <para>
        /// Der Name für einen In-Port. Er muss dem Namen entsprechen, der
        /// dem Knoten übergeben wird.
        /// </para>
        /// </param>
        public InPortInfoAttribute(string portName)
        {
            // Stored as given, without a null check.
            name = portName;
        }

        /// <summary>
        /// Der Name für einen In-Port. Er muss dem Namen entsprechen, der
        /// dem Knoten übergeben wird.
        /// </summary>
        public string Name { get { return name; } }
    }

    /// <summary>
    /// Das <see cref="StaticNodeInfoAttribute"/>-Attribut gibt Informationen über einen statischen Knoten bekannt.
    /// Die im <see cref="NodeInfoAttribute"/>-Attribut enthaltenen Informationen werden
    /// an den zugrundeliegendem Knoten geheftet.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class StaticNodeInfoAttribute : Attribute
    {
        private readonly MethodInfo method;

        /// <summary>
        /// Erstellt eine neue Instanz des StaticNodeInfoAttribute-Attributs mit der angegebenen Methode
        /// für das statische Generieren von <see cref="NodeInfoAttribute"/>-Informationen.
        /// </summary>
        /// <param name="type">Typ der Klasse des statischen Knotens</param>
        /// <param name="method">Name der statischen Methode für das Generieren der
        ///     <see cref="NodeInfoAttribute"/>-Informationen.</param>
        /// <exception cref="ArgumentException">Die Methode wurde nicht gefunden oder liefert kein <see cref="NodeInfoAttribute"/>.</exception>
        public StaticNodeInfoAttribute(Type type, string method)
        {
            // Only a public method with no parameters is found. It must be static, because
            // GetNodeInfo invokes it without a target.
            this.method = type.GetMethod(method, new Type[0]);
            // The return type must be exactly NodeInfoAttribute; a method declared to return a
            // subclass or object is rejected.
            if (this.method == null || this.method.ReturnType != typeof(NodeInfoAttribute))
            {
                throw new ArgumentException(Resources.StaticNodeInfoReferenceAttribute_ArgumentExecption, "method");
            }
        }

        /// <summary>
        /// Erstellt die <see cref="NodeInfoAttribute"/>-Informationen.
        /// </summary>
        /// <note type="caution"><see cref="StaticNodeInfoAttribute"/>-Informationen können nur generiert werden, wenn die im Produkt referenzierte
        /// DLL-Datei geladen wird.</note>
        /// <returns>Die generierten <see cref="NodeInfoAttribute"/>-Informationen.</returns>
        public NodeInfoAttribute GetNodeInfo()
        {
            // The method runs again on every call, and the result is not cached.
            return (NodeInfoAttribute)method.Invoke(null, new object[0]);
        }
    }
}
