using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;

namespace SoltaNor.Ext.Objects
{

    /// <summary>
    /// Stellt statische Hilfsmethoden im Umgang mit den Typen zur Verfügung,
    /// die per Common Language Runtime verwaltet werden.
    /// </summary>
    public static class ClrTools
    {
        #region Member

        #region C_CONSTRUCTOR

        /// <summary>
        /// Beschreibt einen Konstruktor.
        /// </summary>
        private const string C_CONSTRUCTOR = "Constructor";

        #endregion

        #region C_FIELD

        /// <summary>
        /// Beschreibt ein Feld.
        /// </summary>
        private const string C_FIELD = "Field";

        #endregion

        #region C_METHOD

        /// <summary>
        /// Die Information für eine Methode.
        /// </summary>
        private const string C_METHOD = "Method";

        #endregion

        #region C_PROPERTY

        /// <summary>
        /// Die Information für eine Eigenschaft.
        /// </summary>
        private const string C_PROPERTY = "Property";

        #endregion

        #region C_EVENT

        /// <summary>
        /// Die Information für ein Ereignis.
        /// </summary>
        private const string C_EVENT = "Event";

        #endregion

        #endregion

        #region Icons

        /// <summary>
        /// Symbole der Objekte des Einzelobjektexplorers.
        /// </summary>
        private static readonly Dictionary<string, Bitmap> icons;

        #endregion

        #region Statischer Konstruktor

        /// <summary>
        /// Fills the icon table once per process. The hard-coded indices in ImageIndex are
        /// positions in this list as CreateObjectSymbolList enumerates it, so entries must keep
        /// this order and new ones must be added only at the end. For example, Exception is the
        /// eighth entry and so has index 7, and Constructor is the twenty-eighth entry and so has
        /// index 27.
        /// </summary>
        static ClrTools()
        {
            icons = new Dictionary<string, Bitmap>();

            // Index 0. ImageIndex(MemberInfo) returns this index when the member is none of the
            // recognised kinds.
            icons.Add("Assembly", Properties.Resources.VSObject_Assembly);
            icons.Add("Class", Properties.Resources.VSObject_Class);
            icons.Add("Constant", Properties.Resources.VSObject_Constant);
            icons.Add("Delegate", Properties.Resources.VSObject_Delegate);
            icons.Add("Enum", Properties.Resources.VSObject_Enum);
            icons.Add("EnumItem", Properties.Resources.VSObject_EnumItem);
            icons.Add("Event", Properties.Resources.VSObject_Event);
            // Index 7, which ImageIndex(Type) returns for any type derived from Exception.
            icons.Add("Exception", Properties.Resources.VSObject_Exception);
            icons.Add("Field", Properties.Resources.VSObject_Field);
            icons.Add("Interface", Properties.Resources.VSObject_Interface);
            icons.Add("Library", Properties.Resources.VSObject_Library);
            icons.Add("Method", Properties.Resources.VSObject_Method);
            icons.Add("MethodOverload", Properties.Resources.VSObject_MethodOverload);
            icons.Add("Module", Properties.Resources.VSObject_Module);
            icons.Add("Namespace", Properties.Resources.VSObject_Namespace);
            icons.Add("Object", Properties.Resources.VSObject_Object);
            icons.Add("Properties", Properties.Resources.VSObject_Properties);
            icons.Add("Structure", Properties.Resources.VSObject_Structure);
            icons.Add("Template", Properties.Resources.VSObject_Template);
            icons.Add("TypeDef", Properties.Resources.VSObject_TypeDef);
            icons.Add("Union", Properties.Resources.VSObject_Union);
            icons.Add("ValueType", Properties.Resources.VSObject_ValueType);
            // The entries from here on are mostly UI glyphs, not member kinds. They still take up
            // indices, which is why the static and read-only member icons start at 26.
            icons.Add("Collapsed", Properties.Resources.Collapsed);
            icons.Add("Expanded", Properties.Resources.Expanded);
            icons.Add("Filter", Properties.Resources.Filter);
            icons.Add("Search", Properties.Resources.Search);
            // Index 26. Moving this entry would shift every index after it.
            icons.Add("Properties_Readonly", Properties.Resources.VSObject_Properties_Readonly);
            icons.Add("Constructor", Properties.Resources.VSObject_Constructor);
            icons.Add("Sort", Properties.Resources.Sort);
            icons.Add("Group", Properties.Resources.Group);
            icons.Add("Event_Static", Properties.Resources.VSObject_Event_Static);
            icons.Add("Field_Static", Properties.Resources.VSObject_Field_Static);
            icons.Add("Method_Static", Properties.Resources.VSObject_Method_Static);
            icons.Add("Properties_Static", Properties.Resources.VSObject_Properties_Static);
            icons.Add("Properties_Readonly_Static", Properties.Resources.VSObject_Properties_Readonly_Static);
            icons.Add("Pull", Properties.Resources.Pull);
            icons.Add("Push", Properties.Resources.Push);
        }

        #endregion

        #region CreateObjectSymbolList

        /// <summary>
        /// Erstellet eine Zusammenstellung der Icons, die für verschiedenen
        /// Typen verwendet werden.
        /// </summary>
        /// <returns>Die erzeugte Zusammenstellung.</returns>
        public static System.Windows.Forms.ImageList CreateObjectSymbolList()
        {
            // Builds a new list on each call, so every caller owns its own copy. All images are
            // copied from the shared bitmaps in the icon table.
            System.Windows.Forms.ImageList il = new System.Windows.Forms.ImageList();

            // Pixels of pure magenta (255, 0, 255) in the resource bitmaps are drawn as
            // transparent.
            il.TransparentColor = Color.FromArgb(255, 0, 255);
            // Every image is scaled to 16x16, whatever the size of its resource.
            il.ImageSize = new Size(16, 16);

            foreach (KeyValuePair<string, Bitmap> entry in icons)
            {
                // Each image is added under its dictionary key, so callers can select it either by
                // the numeric index or by a name such as "Method_Static".
                il.Images.Add(entry.Key, entry.Value);
            }

            return il;
        }

        #endregion

        #region ImageIndex

        /// <summary>
        /// Bestimmt das Symbol für einen Typtyp.
        /// </summary>
        /// <param name="t">Der betreffende Typ.</param>
        /// <returns>Der Index für die Symbolliste.</returns>
        public static int ImageIndex(System.Type type)
        {
            // The order of the checks decides the icon. An exception class is tested first so it
            // never falls through to the plain class icon. Interfaces and enums are tested before
            // the value-type checks, because an enum is also a value type.
            if (type.IsSubclassOf(typeof(Exception)))
                return 7; // ImageIndexException
            else if (type.IsInterface)
                return 9; // ImageIndexInterface
            else if (type.IsEnum)
                return 4; // ImageIndexEnum
            else if (type == typeof(bool)
                  || type == typeof(sbyte) || type == typeof(byte)
                  || type == typeof(short) || type == typeof(ushort)
                  || type == typeof(int) || type == typeof(uint)
                  || type == typeof(long) || type == typeof(ulong)
                  || type == typeof(decimal) || type == typeof(float) || type == typeof(double))
                return 21; // ImageIndexValueType
            else if (type.IsValueType)
                return 17; // ImageIndexStructure
            else
                return 1; // ImageIndexClass
        }

        #endregion

        #region ImageIndex

        /// <summary>
        /// Bestimmt das Symbol für ein Objektmitglied.
        /// </summary>
        /// <param name="t">Der betreffende Typ.</param>
        /// <returns>Der Index für die Symbolliste.</returns>
        public static int ImageIndex(System.Reflection.MemberInfo member)
        {
            // The type tests run in this order, and the first match decides the icon. Anything not
            // recognised gets index 0, the assembly icon.
            if (member is System.Reflection.ConstructorInfo) return 27; // ImageIndexConstructor
            if (member is System.Reflection.FieldInfo)
            {
                System.Reflection.FieldInfo field = (System.Reflection.FieldInfo)member;
                if (field.IsStatic)
                {
                    // Enum constants are static literal fields. This check has to come before the
                    // IsLiteral test, or they would show the constant icon (2) instead of the enum
                    // item icon (5).
                    if (field.DeclaringType.IsEnum)
                    {
                        if (field.Name != "value__")
                            return 5; // ImageIndexEnumItem
                    }
                    // A static field that is not an enum item is shown as a constant (2) when it
                    // is literal, and as a static field (31) otherwise.
                    if (field.IsLiteral) return 2; // ImageIndexContant
                    return 31; // ImageIndexFieldStatic
                }
                return 8; // ImageIndexField
            }
            if (member is System.Reflection.PropertyInfo)
            {
                System.Reflection.PropertyInfo property = (System.Reflection.PropertyInfo)member;
                // A property with no setter is classified by its getter. GetGetMethod(true)
                // includes non-public accessors, so a property whose only getter is private is
                // still classified.
                if (!property.CanWrite)
                {
                    if (!property.GetGetMethod(true).IsStatic) return 26; // ImageIndexPropertyReadonly
                    return 34; // ImageIndexPropertyReadonlyStatic
                }
                // A writable property is classified by its setter, found the same way as the
                // getter, including non-public setters.
                if (!property.GetSetMethod(true).IsStatic) return 16; // ImageIndexProperty;
                return 33; // ImageIndexPropertyStatic
            }
            if (member is System.Reflection.MethodInfo)
            {
                System.Reflection.MethodInfo method = (System.Reflection.MethodInfo)member;
                if (!method.IsStatic) return 11; // ImageIndexMethod
                return 32; // ImageIndexMethodStatic
            }
            if (member is System.Reflection.EventInfo)
            {
                System.Reflection.EventInfo evt = (System.Reflection.EventInfo)member;
                // Whether an event is static is read from its add accessor. Non-public accessors
                // are included.
                if (!evt.GetAddMethod(true).IsStatic) return 6; // ImageIndexEvent
                return 30; // ImageIndexEventStatic
            }
            return 0; // ImageIndexAssembly
        }

        #endregion

        #region GetTitle (1)

        /// <summary>
        /// Konvertiert den Namen einer Assembly in eine Titelzeile.
        /// </summary>
        /// <param name="a">Die Admin-Schnittstelle der Assembly.</param>
        /// <returns>Die Titelzeile.</returns>
        public static string GetAssemblyCaption(System.Reflection.Assembly a)
        {
            // Unlike the other caption methods, this one checks for null explicitly.
            if (a == null) throw new ArgumentNullException("a");
            // Uses the simple assembly name only, without the version, culture or public key
            // token.
            return a.GetName().Name;
        }

        #endregion

        #region GetNamespaceCaption

        /// <summary>
        /// Konvertiert den Namen eines Namensraums in eine Titelzeile.
        /// </summary>
        /// <param name="ns">Der Name des Namensraums.</param>
        /// <returns>Die Titelzeile.</returns>
        public static string GetNamespaceCaption(string ns)
        {
            // A null namespace (the global namespace) is shown with a fixed placeholder caption.
            return ns ?? "<Standardnamensraum>";
        }

        #endregion

        #region GetTypeCaption (1)

        /// <summary>
        /// Konvertiert den Namen eines Typtyps in eine Titelzeile.
        /// </summary>
        /// <param name="t">Der Typtyp.</param>
        /// <returns>Der erzeugte Name.</returns>
        public static string GetTypeCaption(Type t)
        {
            // Always includes the path of the enclosing types for nested types.
            return GetTypeCaption(t, true);
        }

        #endregion

        #region GetTypeCaption(t, withNestedPath)

        /// <summary>
        /// Konvertiert einen Typ in seine Titelzeichenfolge.
        /// </summary>
        /// <param name="t">Der Typ.</param>
        /// <param name="withNestedPath">true, wenn der Reflektionspfad aller verschachtelten Typen ebenfalls
        /// in den erzeugten Namen aufgenommen werden soll.</param>
        /// <returns>Die erzeugte Zeichenfolge.</returns>
        public static string GetTypeCaption(Type t, bool withNestedPath)
        {
            // typeof(void) is special-cased so that method captions show "void" rather than the
            // CLR name "Void".
            if (t == typeof(void)) return "void";

            // Covers both open definitions and constructed types. Dictionary`2 becomes
            // "Dictionary<TKey, TValue>" as a definition and "Dictionary<String, Int32>" when
            // constructed.
            if (t.IsGenericTypeDefinition || t.IsGenericType)
            {
                StringBuilder sb = new StringBuilder();

                // The enclosing type's caption is built recursively, always with its own nested
                // path, so Outer.Inner.Leaf is prefixed with "Outer.Inner.".
                if (t.IsNested && withNestedPath)
                {
                    sb.Append(GetTypeCaption(t.DeclaringType));
                    sb.Append('.');
                }

                // The CLR name carries the generic arity after a backtick, as in "List`1". Only
                // the part before the backtick is kept. A name without a backtick, such as a
                // nested type that inherits its parent's type parameters, is used whole.
                int ticks = t.Name.IndexOf('`');

                if (ticks > 0)
                    sb.Append(t.Name.Substring(0, ticks));
                else
                    sb.Append(t.Name);

                sb.Append('<');

                // Only the simple names of the generic arguments are listed, so nested generic
                // arguments appear without their own arguments. For example, List<List<Int32>>
                // becomes "List<List`1>".
                BuildGenericArgumentsList(sb, t.GetGenericArguments());
                
                sb.Append('>');

                return sb.ToString();
            }

            // A non-generic type with no nesting, or when the path is not wanted, is shown by its
            // plain Name.
            if (!t.IsNested || !withNestedPath) return t.Name;

            return GetTypeCaption(t.DeclaringType) + '.' + t.Name;
        }

        #endregion

        #region BuildGenericArgumentsList

        /// <summary>
        /// Verkettet eine Liste von Typen in der Form
        /// "GenericArgumentType1, GenericArgumentType2, ..., GenericArgumentTyp".
        /// </summary>
        /// <param name="sb">Die String-Builder-Instanz, in die die Zeichenfolgen und Trennzeichen eingefügt werden sollen.</param>
        /// <param name="arguments">Die aufzulistenden Typen.</param>
        private static void BuildGenericArgumentsList(StringBuilder sb, IEnumerable<Type> arguments)
        {
            // The flag is false only before the first item, so a ", " separator goes between items
            // but never in front of the first one. An empty list appends nothing.
            bool first = false;

            foreach (Type type in arguments)
            {
                if (first) sb.Append(", ");
                else first = true;

                sb.Append(type.Name);
            }
        }

        #endregion

        #region GetPropertyCaption

        /// <summary>
        /// Konvertiert den Namen eines Eigenschaftstyps
        /// in eine Titelzeile.
        /// </summary>
        /// <param name="t">Der Typ der Eigenschaft.</param>
        /// <returns>Der erzeugte Name.</returns>
        public static string GetPropertyCaption(System.Reflection.PropertyInfo property)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(property.Name);

            // Only indexers have index parameters. They are shown in brackets, as in "Item[Int32
            // index] : String". Ordinary properties show only "Name : Type".
            System.Reflection.ParameterInfo[] pi = property.GetIndexParameters();
            if (pi.Length > 0)
            {
                sb.Append("[");
                CreateParameterList(sb, pi);
                sb.Append("]");
            }

            sb.Append(" : ");
            // The property type goes through GetTypeCaption, so generic types show their
            // arguments. Parameter types in the list above do not; they show only their CLR Name.
            sb.Append(GetTypeCaption(property.PropertyType));

            return sb.ToString();
        }

        #endregion

        #region GetMethodCaption

        /// <summary>
        /// Konvertiert den Namen eines Funktionstyps
        /// in eine Titelzeile.
        /// </summary>
        /// <param name="t">Der Typ der Funktion.</param>
        /// <returns>Der erzeugte Name.</returns>
        public static string GetMethodCaption(System.Reflection.MethodInfo method)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(method.Name);
            sb.Append("(");

            CreateParameterList(sb, method.GetParameters());
            
            sb.Append(")");
            sb.Append(" : ");
            // The return type goes through GetTypeCaption, so a method returning nothing ends with
            // " : void".
            sb.Append(GetTypeCaption(method.ReturnType));

            return sb.ToString();
        }

        #endregion

        #region GetFieldCaption

        /// <summary>
        /// Konvertiert den Namen eines Feldes in eine Titelzeile.
        /// </summary>
        /// <param name="t">Der Typ des Feldes.</param>
        /// <returns>Der erzeugte Name.</returns>
        public static string GetFieldCaption(System.Reflection.FieldInfo field)
        {
            return field.Name + " : " + GetTypeCaption(field.FieldType);
        }

        #endregion

        #region GetEventCaption

        /// <summary>
        /// Konvertiert den Namen von Ereignissen in eine Titelzeile.
        /// </summary>
        /// <param name="eventInfo">Die Instanz des Ereignisses.</param>
        /// <returns>Die Titelzeile des Ereignisses.</returns>
        public static string GetEventCaption(System.Reflection.EventInfo eventInfo)
        {
            // EventHandlerType is checked for null. When it is null, the caption is just the event
            // name.
            if (eventInfo.EventHandlerType != null)
                return eventInfo.Name + " : " + eventInfo.EventHandlerType.Name;
            else
                return eventInfo.Name;
        }

        #endregion

        #region GetConstructorCaption

        /// <summary>
        /// Konvertiert den Namen von Konstruktoren in eine Titelzeile.
        /// </summary>
        /// <param name="constructor">Die Instanz des Konstruktors.</param>
        /// <returns>Die Titelzeile des Konstruktors.</returns>
        public static string GetConstructorCaption(System.Reflection.ConstructorInfo constructor)
        {
            StringBuilder sb = new StringBuilder();

            // Constructors are captioned with the name of their declaring type, not with the
            // reflected ".ctor" name.
            sb.Append(constructor.DeclaringType.Name);
            sb.Append("(");

            CreateParameterList(sb, constructor.GetParameters());
            
            sb.Append(")");

            return sb.ToString();
        }

        #endregion

        #region CreateParameterList

        /// <summary>
        /// Erzeugt eine Liste der Parameter.
        /// </summary>
        /// <param name="sb">Die Instanz, in die die Liste eingetragen werden soll.</param>
        /// <param name="parameters">Die aufzulistenden Parameter.</param>
        private static void CreateParameterList(StringBuilder sb, IEnumerable<System.Reflection.ParameterInfo> parameters)
        {
            // Same separator pattern as BuildGenericArgumentsList: ", " goes only between
            // parameters.
            bool first = false;

            foreach (System.Reflection.ParameterInfo pi in parameters)
            {
                if (first) sb.Append(", ");
                else first = true;

                // These prefixes are worked out on their own, not as alternatives.
                // ParameterType.Name for a by-ref parameter keeps the trailing '&', as in "ref
                // Int32& value".
                if (pi.IsOut) sb.Append("out ");
                if (pi.ParameterType.IsByRef) sb.Append("ref ");

                sb.Append(pi.ParameterType.Name);
                sb.Append(" ");
                sb.Append(pi.Name);
            }
        }

        #endregion

        #region GetMemberCaption

        /// <summary>
        /// Konvertiert einen Datentyp in eine Titelzeile.
        /// </summary>
        /// <param name="t">Der Datentyp.</param>
        /// <returns>Der erzeugte Name.</returns>
        public static string GetMemberCaption(System.Reflection.MemberInfo mi)
        {
            // ConstructorInfo is tested before MethodInfo. Both derive from MethodBase, but a
            // constructor is not a MethodInfo, so the order keeps the two kinds apart.
            if (mi is System.Reflection.ConstructorInfo) return GetConstructorCaption((System.Reflection.ConstructorInfo)mi);
            if (mi is System.Reflection.FieldInfo) return GetFieldCaption((System.Reflection.FieldInfo)mi);
            if (mi is System.Reflection.PropertyInfo) return GetPropertyCaption((System.Reflection.PropertyInfo)mi);
            if (mi is System.Reflection.MethodInfo) return GetMethodCaption((System.Reflection.MethodInfo)mi);
            if (mi is System.Reflection.EventInfo) return GetEventCaption((System.Reflection.EventInfo)mi);
            return mi.Name;
        }

        #endregion

        #region GetDescriptor (Type)

        /// <summary>
        /// Konvertiert einen Typ in seine Deskriptionszeichenfolge.
        /// </summary>
        /// <param name="type">Der Typ.</param>
        /// <returns>Die erzeugte Zeichenfolge.</returns>
        public static string GetDescriptor(Type type)
        {
            // Types from mscorlib are written by FullName only, because Type.GetType in FindType
            // resolves them without an assembly name. Every other type needs its
            // assembly-qualified name to be resolvable again. A generic parameter has no FullName,
            // which makes the result null.
            if (type.Assembly.GetName().Name == "mscorlib") return type.FullName;
            else return type.AssemblyQualifiedName;
        }

        #endregion

        #region GetDescriptor (ParameterInfo[])

        /// <summary>
        /// Konvertiert eine Liste aus Parameterinformationen in die Deskriptionzeichenfolge.
        /// </summary>
        /// <param name="parameters">Die Parameterinformationen.</param>
        /// <returns>Die erzeugte Zeichenfolge.</returns>
        private static string GetDescriptor(System.Reflection.ParameterInfo[] parameters)
        {
            // Writes the block that FindParameterTypes reads back: a "params {" line, one
            // tab-indented type descriptor per parameter, then a "}" line. With no parameters it
            // is just the two bracket lines.
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("params {");

            for (int n = 0; n < parameters.Length; ++n)
            {
                sb.Append('\t');
                sb.AppendLine(GetDescriptor(parameters[n].ParameterType));
            }
            sb.AppendLine("}");

            return sb.ToString();
        }

        #endregion

        #region GetDescriptor (ConstructorInfo)

        /// <summary>
        /// Konvertiert einen Konnstruktor in seine Deskriptionszeichenfolge.
        /// </summary>
        /// <param name="constructor">Die Instanz des Konstruktors.</param>
        /// <returns>Die erzeugte Zeichenfolge.</returns>
        public static string GetDescriptor(System.Reflection.ConstructorInfo constructor)
        {
            // The layout is "Constructor", the declaring type, then the params block. That makes
            // at least 4 non-empty lines, which FindConstructor requires.
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(C_CONSTRUCTOR);
            sb.AppendLine(GetDescriptor(constructor.DeclaringType));
            // The params block already ends with a line break, so AppendLine adds an empty line
            // after "}". FindParameterTypes stops at "}", so that empty line is never read.
            sb.AppendLine(GetDescriptor(constructor.GetParameters()));

            return sb.ToString();
        }

        #endregion

        #region GetDescriptor (FieldInfo)

        /// <summary>
        /// Konvertiert ein Feld in seine Deskriptionszeichenfolge.
        /// </summary>
        /// <param name="fieldInfo">Die Instanz des Feldes.</param>
        /// <returns>Die erzeugte Zeichenfolge.</returns>
        public static string GetDescriptor(System.Reflection.FieldInfo fieldInfo)
        {
            // The layout is "Field", the declaring type, the name, then the field type. FindField
            // reads only the first three lines.
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(C_FIELD);
            sb.AppendLine(GetDescriptor(fieldInfo.DeclaringType));
            sb.AppendLine(fieldInfo.Name);
            sb.AppendLine(GetDescriptor(fieldInfo.FieldType));

            return sb.ToString();
        }

        #endregion

        #region GetDescriptor (MethodInfo)

        /// <summary>
        /// Konvertiert eine Methode in seine Deskriptionszeichenfolge.
        /// </summary>
        /// <param name="methodInfo">Die Instanz der Methode.</param>
        /// <returns>Die erzeugte Zeichenfolge.</returns>
        public static string GetDescriptor(System.Reflection.MethodInfo methodInfo)
        {
            // The layout is "Method", the declaring type, the name, the params block, an empty
            // line, then the return type. That makes at least 6 lines, which FindMethod requires.
            // Only the parameter types are used again when the method is looked up.
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(C_METHOD);
            sb.AppendLine(GetDescriptor(methodInfo.DeclaringType));
            sb.AppendLine(methodInfo.Name);
            sb.AppendLine(GetDescriptor(methodInfo.GetParameters()));
            sb.AppendLine(GetDescriptor(methodInfo.ReturnType));

            return sb.ToString();
        }

        #endregion

        #region GetDescriptor (PropertyInfo)

        /// <summary>
        /// Konvertiert ein Eigenschaft in seine Deskriptionszeichenfolge.
        /// </summary>
        /// <param name="propertyInfo">Die Instanz des Eigenschaft.</param>
        /// <returns>Die erzeugte Zeichenfolge.</returns>
        public static string GetDescriptor(System.Reflection.PropertyInfo propertyInfo)
        {
            // The layout is "Property", the declaring type, the name, then the property type.
            // Index parameters are not written, so FindProperty looks the property up by name
            // alone.
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(C_PROPERTY);
            sb.AppendLine(GetDescriptor(propertyInfo.DeclaringType));
            sb.AppendLine(propertyInfo.Name);
            sb.AppendLine(GetDescriptor(propertyInfo.PropertyType));

            return sb.ToString();
        }

        #endregion

        #region GetDescriptor (EventInfo)

        /// <summary>
        /// Konvertiert ein Ereignis in seine Deskriptionszeichenfolge.
        /// </summary>
        /// <param name="eventInfo">Die Instanz des Ereignisses.</param>
        /// <returns>Die erzeugte Deskriptionszeichenfolge.</returns>
        public static string GetDescriptor(System.Reflection.EventInfo eventInfo)
        {
            // The layout is "Event", the declaring type, the name, then the handler type.
            // FindEvent uses only the first three lines.
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(C_EVENT);
            sb.AppendLine(GetDescriptor(eventInfo.DeclaringType));
            sb.AppendLine(eventInfo.Name);
            sb.AppendLine(GetDescriptor(eventInfo.EventHandlerType));

            return sb.ToString();
        }

        #endregion

        #region FindType

        /// <summary>
        /// Identifiziert einen Typ aus seiner Deskriptionszeichenfolge.
        /// </summary>
        /// <param name="descriptor">Die Deskriptionszeichenfolge.</param>
        /// <returns>Die Typinstanz.</returns>
        public static Type FindType(string descriptor)
        {
            // Trimming strips the tab indentation from the params block. Type.GetType returns null
            // for a name it cannot resolve, and in that case the Find methods that call this will
            // fail when they use the result.
            return Type.GetType(descriptor.Trim());
        }

        #endregion

        #region FindParameterTypes

        /// <summary>
        /// Findet die Parameterliste in der Deskriptionszeichenfolge heraus.
        /// </summary>
        /// <param name="lines">Die Zeilen der Deskriptionszeichenfolge.</param>
        /// <returns>Die gelesenen Parametertypen.</returns>
        private static Type[] FindParameterTypes(IEnumerable<string> lines)
        {
            // Collects every line after the first "params {" up to the next "}". Lines before the
            // marker, including the kind, type and name, are skipped. If no "}" follows, all
            // remaining lines are read as types.
            List<Type> typeList = new List<Type>();
            bool scanable = false;

            foreach (string line in lines)
            {
                if (scanable)
                {
                    if (line.Equals("}")) break;
                    typeList.Add(FindType(line));
                }
                // The marker is tested after the scan step, so the "params {" line itself is never
                // added as a type.
                if (line.Equals("params {")) scanable = true;
            }

            return typeList.ToArray();
        }

        #endregion

        #region FindConstructor

        /// <summary>
        /// Identifiziert einen Konstruktor aus seiner Deskriptionszeichenfolge.
        /// </summary>
        /// <param name="descriptor">Die Deskriptionszeichenfolge.</param>
        /// <returns>Die Konstruktorinstanz.</returns>
        public static System.Reflection.ConstructorInfo FindConstructor(string descriptor)
        {
            // Blank characters at both ends are removed first, so that lines[0] is the kind
            // keyword. The split is on '\n' only; the Trim on each line then removes the '\r' left
            // behind by Windows line endings.
            string workString = descriptor.Trim(new char[] { ' ', '\t', '\n', '\r' });
            string[] lines = workString.Split('\n');

            lines = Array.ConvertAll(lines, l => l.Trim());

            // The kind keyword has to match exactly, which keeps a field descriptor from being
            // read as a constructor. Four lines is the shortest constructor descriptor: kind,
            // type, "params {", "}".
            if (!lines[0].Equals(C_CONSTRUCTOR) || lines.Length < 4)
                throw new ArgumentException("Es wurde keine gültige Constructor-Beschreibung übergeben.");

            Type type = FindType(lines[1]);
            Type[] args = FindParameterTypes(lines);

            // Matches a constructor by its exact parameter types. When there is no match, the
            // result is null rather than an exception.
            return type.GetConstructor(args);
        }

        #endregion

        #region FindField

        /// <summary>
        /// Identifiziert ein Feld aus seiner Deskriptionszeichenfolge.
        /// </summary>
        /// <param name="descriptor">Die Deskriptionszeichenfolge.</param>
        /// <returns>Die Feldinstanz.</returns>
        public static System.Reflection.FieldInfo FindField(string descriptor)
        {
            string workString = descriptor.Trim(new char[] { ' ', '\t', '\n', '\r' });
            string[] lines = workString.Split('\n');

            lines = Array.ConvertAll(lines, l => l.Trim());

            // Four lines is the shortest field descriptor: kind, type, name, field type.
            if (!lines[0].Equals(C_FIELD) || lines.Length < 4)
                throw new ArgumentException("Es wurde keine gültige Field-Beschreibung übergeben.");

            Type type = FindType(lines[1]);

            // Looks the field up by name with the default binding, which finds public fields, both
            // static and instance.
            return type.GetField(lines[2]);
        }

        #endregion

        #region FindMethod

        /// <summary>
        /// Identifiziert eine Methode aus seiner Deskriptionszeichenfolge.
        /// </summary>
        /// <param name="descriptor">Die Deskriptionszeichenfolge.</param>
        /// <returns>Die Methodeninstanz.</returns>
        public static System.Reflection.MethodInfo FindMethod(string descriptor)
        {
            string workString = descriptor.Trim(new char[] { ' ', '\t', '\n', '\r' });
            string[] lines = workString.Split('\n');

            lines = Array.ConvertAll(lines, l => l.Trim());

            // Six lines is the shortest method descriptor: kind, type, name, "params {", "}",
            // return type. The empty line after "}" is also kept as a line here.
            if (!lines[0].Equals(C_METHOD) || lines.Length < 6)
                throw new ArgumentException("Es wurde keine gültige Method-Beschreibung übergeben.");

            Type type = FindType(lines[1]);
            Type[] args = FindParameterTypes(lines);

            // Name plus parameter types separates overloads. The return type line is not used.
            return type.GetMethod(lines[2], args);
        }

        #endregion

        #region FindProperty

        /// <summary>
        /// Identifiziert eine Eigeschaft aus seiner Deskriptionszeichenfolge.
        /// </summary>
        /// <param name="descriptor">Die Deskriptionszeichenfolge.</param>
        /// <returns>Die Eigenschaftsinstanz.</returns>
        public static System.Reflection.PropertyInfo FindProperty(string descriptor)
        {
            string workString = descriptor.Trim(new char[] { ' ', '\t', '\n', '\r' });
            string[] lines = workString.Split('\n');

            lines = Array.ConvertAll(lines, l => l.Trim());

            if (!lines[0].Equals(C_PROPERTY) || lines.Length < 4)
                throw new ArgumentException("Es wurde keine gültige Property-Beschreibung übergeben.");

            Type type = FindType(lines[1]);

            // Looks the property up by name only. If the type has several indexers with the same
            // name, the lookup can be ambiguous.
            return type.GetProperty(lines[2]);
        }

        #endregion

        #region FindEvent

        /// <summary>
        /// Identifiziert ein Ereignis aus seiner Deskriptionszeichenfolge.
        /// </summary>
        /// <param name="descriptor">Die Deskriptionszeichenfolge.</param>
        /// <returns>Die Ereignisinstanz.</returns>
        public static System.Reflection.EventInfo FindEvent(string descriptor)
        {
            string workString = descriptor.Trim(new char[] { ' ', '\t', '\n', '\r' });
            string[] lines = workString.Split('\n');

            lines = Array.ConvertAll(lines, l => l.Trim());

            if (!lines[0].Equals(C_EVENT) || lines.Length < 4)
                throw new ArgumentException("Es wurde keine gültige Event-Beschreibung übergeben.");

            Type type = FindType(lines[1]);

            // Looks the event up by name with the default binding, which finds public events.
            return type.GetEvent(lines[2]);
        }

        #endregion

        #region CheckType

        /// <summary>
        /// Prüft den übergebenen Typ auf bestimmte Eigenschaften.
        /// </summary>
        /// <param name="t">Der zu prüfende Typ.</param>
        /// <param name="noNested">Gibt an, ob Typen, die von anderen Typen
        /// abgeleitet sind, ebenfalls zurückgegeben werden sollen,
        /// sofern sie nicht verschachtelt sind.</param>
        /// <param name="msg">Wird bei Fehler mit einer aussagekräftigen Zeichenfolge belegt.</param>
        /// <returns>true, wenn der Typ der Filterung genügt; false bei Fehlern.</returns>
        public static bool CheckType(System.Type t, bool noNested, out string msg)
        {
            // A top-level type is tested with IsPublic and a nested type with IsNestedPublic.
            // IsPublic is always false for nested types, so one flag alone would reject every
            // nested type.
            if ((!t.IsNested && !t.IsPublic) || (t.IsNested && !t.IsNestedPublic))
            {
                msg = "Der Type ist nicht öffentlich.";
                return false;
            }

            // noNested = true leaves out every nested type, even public ones, so
            // GetTypes(Assembly, true) lists only top-level types.
            if (noNested && t.IsNested)
            {
                msg = "Der Type ist verschachtelt.";
                return false;
            }

            // On success msg is always null. Callers such as CheckField rely on this.
            msg = null;
            return true;
        }

        #endregion

        #region CheckConstructor

        /// <summary>
        /// Prüft den übergebenen Konstruktor auf bestimmte Eigenschaften.
        /// </summary>
        /// <param name="t">Der zu prüfende Konstruktor.</param>
        /// <param name="msg">Wird bei Fehler mit einer aussagekräftigen Zeichenfolge belegt.</param>
        /// <returns>true, wenn der Konstruktor der Filterung genügt; false bei Fehlern.</returns>
        public static bool CheckConstructor(System.Reflection.ConstructorInfo ci, out string msg)
        {
            if (!ci.IsPublic)
            {
                msg = "Der übergebene Constructor ist nicht public.";
                return false;
            }

            msg = null;
            return true;
        }

        #endregion

        #region CheckMethod

        /// <summary>
        /// Prüft die übergebene Methode auf bestimmte Eigenschaften.
        /// </summary>
        /// <param name="mi">Die zu prüfende Methode.</param>
        /// <param name="mustBeStatic">Gibt an, ob die Methode statisch sein muss.</param>
        /// <param name="msg">Wird bei Fehler mit einer aussagekräftigen Zeichenfolge belegt.</param>
        /// <returns>true, wenn die angegebene Methode den Testfiltern standgehalten hat; false bei Fehlern.</returns>
        public static bool CheckMethod(System.Reflection.MethodInfo mi, bool mustBeStatic, out string msg)
        {
            // The general filter runs first, and its msg is passed on when it fails.
            if (!CheckMethod(mi, out msg)) return false;

            if (mustBeStatic)
            {
                if (!mi.IsStatic)
                {
                    msg = "Die übergebene Methode ist nicht statisch.";
                    return false;
                }
            }
            else
            {
                if (mi.IsStatic)
                {
                    msg = "Die übergebene Methode ist statisch.";
                    return false;
                }
            }

            msg = null;
            return true;
        }

        /// <summary>
        /// Prüft die übergebene Methode auf bestimmte Eigenschaften.
        /// </summary>
        /// <param name="mi">Die zu prüfende Methode.</param>
        /// <param name="msg">Wird bei Fehler mit einer aussagekräftigen Zeichenfolge belegt.</param>
        /// <returns>true, wenn die angegebene Methode den Testfiltern standgehalten hat; false bei Fehlern.</returns>
        public static bool CheckMethod(System.Reflection.MethodInfo mi, out string msg)
        {
            // Methods are rejected if they are non-public or open generic definitions.
            // Compiler-generated property and event accessors are also rejected, so they appear
            // only through their property or event.
            if (!mi.IsPublic)
            {
                msg = "Die übergebene Methode ist nicht öffentlich.";
                return false;
            }

            if (mi.IsGenericMethodDefinition)
            {
                msg = "Die übergebene Methode ist eine generische Methdendefinition.";
                return false;
            }

            if (IsAccessor(mi))
            {
                msg = "Die übergebene Methode ist eine Accessor oder Event-Binder.";
                return false;
            }

            msg = null;
            return true;
        }

        /// <summary>
        /// Gibt an, ob die angegebene Methode ein Accessor ist.
        /// </summary>
        /// <param name="mi">Die zu prüfende Methode.</param>
        /// <returns>true, wenn die angegebene Methode ein Accessor ist; false sonst.</returns>
        private static bool IsAccessor(System.Reflection.MethodInfo mi)
        {
            string methodName = mi.Name;

            // Accessors are recognised by name prefix alone. Any ordinary method whose name starts
            // with get_, set_, add_ or remove_ is treated as an accessor as well.
            if (methodName.StartsWith("get_") || methodName.StartsWith("set_")) return true;
            if (methodName.StartsWith("add_") || methodName.StartsWith("remove_")) return true;

            return false;
        }

        #endregion

        #region CheckPropertyGet (2)

        /// <summary>
        /// Prüft die übergebene Eigenschaft auf bestimmte Eigenschaften.
        /// </summary>
        /// <param name="pi">Die zu prüfende Methode.</param>
        /// <param name="mustBeStatic">Gibt an, ob die Methode statisch sein muss.</param>
        /// <param name="msg">Wird bei Fehler mit einer aussagekräftigen Zeichenfolge belegt.</param>
        /// <returns>true, wenn die angegebene Eigenschaft den Testfiltern standgehalten hat; false bei Fehlern.</returns>
        public static bool CheckPropertyGet(System.Reflection.PropertyInfo pi, bool mustBeStatic, out string msg)
        {
            // By this point the base check has proved that a public getter exists. That is why
            // GetGetMethod() without non-public access cannot return null here.
            if (!CheckPropertyGet(pi, out msg)) return false;

            System.Reflection.MethodInfo mi = pi.GetGetMethod();

            if (mustBeStatic)
            {
                if (!mi.IsStatic)
                {
                    msg = "Das übergebene Property ist nicht statisch.";
                    return false;
                }
            }
            else
            {
                if (mi.IsStatic)
                {
                    msg = "Das übergebene Property ist statisch.";
                    return false;
                }
            }

            msg = null;
            return true;
        }

        /// <summary>
        /// Prüft die übergebene Eigenschaft auf bestimmte Eigenschaften.
        /// </summary>
        /// <param name="pi">Die zu prüfende Eigenschaft.</param>
        /// <param name="msg">Wird bei Fehler mit einer aussagekräftigen Zeichenfolge belegt.</param>
        /// <returns>true, wenn die angegebene Eigenschaft den Testfiltern standgehalten hat; false bei Fehlern.</returns>
        public static bool CheckPropertyGet(System.Reflection.PropertyInfo pi, out string msg)
        {
            // CanRead is true even for a private getter. That is why the getter is fetched with
            // non-public access and its visibility is tested separately below.
            if (!pi.CanRead)
            {
                msg = "Das übergebene Property kann nicht gelesen werden.";
                return false;
            }

            System.Reflection.MethodInfo mi = pi.GetGetMethod(true);

            if (mi == null)
            {
                msg = "Das übergebene Property besitzt keinen Getter.";
                return false;
            }

            if (!mi.IsPublic)
            {
                msg = "Das übergebene Property besitzt keinen öffentlichen Getter.";
                return false;
            }

            msg = null;
            return true;
        }

        #endregion

        #region CheckPropertySet

        /// <summary>
        /// Prüft die übergebene Eigenschaft auf bestimmte Eigenschaften.
        /// </summary>
        /// <param name="pi">Die zu prüfende Methode.</param>
        /// <param name="mustBeStatic">Gibt an, ob die Methode statisch sein muss.</param>
        /// <param name="msg">Wird bei Fehler mit einer aussagekräftigen Zeichenfolge belegt.</param>
        /// <returns>true, wenn die angegebene Eigenschaft den Testfiltern standgehalten hat; false bei Fehlern.</returns>
        public static bool CheckPropertySet(System.Reflection.PropertyInfo pi, bool mustBeStatic, out string msg)
        {
            // The base check has already proved that a public setter exists, so GetSetMethod()
            // returns it here.
            if (!CheckPropertySet(pi, out msg)) return false;

            System.Reflection.MethodInfo mi = pi.GetSetMethod();

            if (mustBeStatic)
            {
                if (!mi.IsStatic)
                {
                    msg = "Das übergebene Property ist nicht statisch.";
                    return false;
                }
            }
            else
            {
                if (mi.IsStatic)
                {
                    msg = "Das übergebene Property ist statisch.";
                    return false;
                }
            }

            msg = null;
            return true;
        }

        /// <summary>
        /// Prüft die übergebene Eigenschaft auf bestimmte Eigenschaften.
        /// </summary>
        /// <param name="pi">Die zu prüfende Eigenschaft.</param>
        /// <param name="msg">Wird bei Fehler mit einer aussagekräftigen Zeichenfolge belegt.</param>
        /// <returns>true, wenn die angegebene Eigenschaft den Testfiltern standgehalten hat; false bei Fehlern.</returns>
        public static bool CheckPropertySet(System.Reflection.PropertyInfo pi, out string msg)
        {
            // Mirrors CheckPropertyGet: CanWrite is true even for a private setter, so visibility
            // is tested separately on the setter fetched with non-public access.
            if (!pi.CanWrite)
            {
                msg = "Das übergebene Property kann nicht geschrieben werden.";
                return false;
            }

            System.Reflection.MethodInfo mi = pi.GetSetMethod(true);

            if (mi == null)
            {
                msg = "Das übergebene Property besitzt keinen Setter.";
                return false;
            }

            if (!mi.IsPublic)
            {
                msg = "Das übergebene Property besitzt keinen öffentlichen Setter.";
                return false;
            }

            msg = null;
            return true;
        }

        #endregion

        #region CheckField (2)

        /// <summary>
        /// Prüft das übergebene Feld auf bestimmte Eigenschaften.
        /// </summary>
        /// <param name="fi">Das zu prüfende Feld.</param>
        /// <param name="mustBeStatic">Gibt an, ob das Feld statisch sein muss.</param>
        /// <param name="writeable">Gibt an, ob das Feld schreibbar sein muss.</param>
        /// <param name="msg">Wird bei Fehler mit einer aussagekräftigen Zeichenfolge belegt.</param>
        /// <returns>true, wenn das angegebene Feld den Testfiltern standgehalten hat; false bei Fehlern.</returns>
        public static bool CheckField(System.Reflection.FieldInfo fi, bool mustBeStatic, bool writeable, out string msg)
        {
            // The return value is ignored. A failure is recognised by msg not being null, which
            // works because every check sets msg to null on success.
            CheckField(fi, mustBeStatic, out msg);

            if (msg != null) return false;

            if (writeable)
            {
                // readonly fields (IsInitOnly) and constants (IsLiteral) count as not writable.
                if (fi.IsInitOnly || fi.IsLiteral)
                {
                    msg = "Das übergebene Feld kann nicht geschrieben werden.";
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Prüft das übergebene Feld auf bestimmte Eigenschaften.
        /// </summary>
        /// <param name="fi">Das zu prüfende Feld.</param>
        /// <param name="mustBeStatic">Gibt an, ob das Feld statisch sein muss.</param>
        /// <param name="msg">Wird bei Fehler mit einer aussagekräftigen Zeichenfolge belegt.</param>
        /// <returns>true, wenn das angegebene Feld den Testfiltern standgehalten hat; false bei Fehlern.</returns>
        public static bool CheckField(System.Reflection.FieldInfo fi, bool mustBeStatic, out string msg)
        {
            CheckField(fi, out msg);
            
            if (msg != null) return false;

            if (mustBeStatic)
            {
                if (!fi.IsStatic)
                {
                    msg = "Das übergebene Feld ist nicht statisch.";
                    return false;
                }
            }
            else
            {
                if (fi.IsStatic)
                {
                    msg = "Das übergebene Feld ist statisch.";
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Prüft das übergebene Feld auf bestimmte Eigenschaften.
        /// </summary>
        /// <param name="fi">Das zu prüfende Feld.</param>
        /// <param name="msg">Wird bei Fehler mit einer aussagekräftigen Zeichenfolge belegt.</param>
        /// <returns>true, wenn das angegebene Feld den Testfiltern standgehalten hat; false bei Fehlern.</returns>
        public static bool CheckField(System.Reflection.FieldInfo fi, out string msg)
        {
            if (!fi.IsPublic)
            {
                msg = "Das Feld ist nicht öffentlich.";
                return false;
            }

            msg = null;
            return true;
        }

        #endregion

        #region CheckEvent (2)

        /// <summary>
        /// Prüft das übergebene Ereignis auf bestimmte Eigenschaften.
        /// </summary>
        /// <param name="ei">Das zu prüfende Ereignis.</param>
        /// <param name="msg">Wird bei Fehler mit einer aussagekräftigen Zeichenfolge belegt.</param>
        /// <returns>true, wenn das angegebene Ereignis den Testfiltern standgehalten hat; false bei Fehlern.</returns>
        public static bool CheckEvent(System.Reflection.EventInfo ei, out string msg)
        {
            // Every event passes. GetEvents(Type) therefore returns all public events.
            msg = null;
            return true;
        }

        /// <summary>
        /// Prüft das übergebene Ereignis auf bestimmte Eigenschaften.
        /// </summary>
        /// <param name="ei">Das zu prüfende Ereignis.</param>
        /// <param name="mustBeStatic">Gibt an, ob das Ereignis statisch sein muss.</param>
        /// <param name="msg">Wird bei Fehler mit einer aussagekräftigen Zeichenfolge belegt.</param>
        /// <returns>true, wenn das angegebene Ereignis den Testfiltern standgehalten hat; false bei Fehlern.</returns>
        public static bool CheckEvent(System.Reflection.EventInfo ei, bool mustBeStatic, out string msg)
        {
            if (mustBeStatic)
            {
                // Static is decided from the add accessor, including a non-public one.
                if (!ei.GetAddMethod(true).IsStatic)
                {
                    msg = "Das Ereignis ist nicht statisch.";
                    return false;
                }
            }
            else
            {
                if (ei.GetAddMethod(true).IsStatic)
                {
                    msg = "Das Ereignis ist statisch.";
                    return false;
                }
            }

            msg = null;
            return true;
        }

        #endregion

        #region GetTypes (2)

        /// <summary>
        /// Gibt alle Typen einer Assembly zurück.
        /// </summary>
        /// <param name="a">Die AdminBase-Instanz der Assembly.</param>
        /// <param name="noNested">Gibt an, ob Typen, die von anderen Typen abgeleitet sind, ebenfalls
        /// zurückgegeben werden sollen.</param>
        /// <returns>Die Typen der Assembly.</returns>
        public static IEnumerable<Type> GetTypes(System.Reflection.Assembly a, bool noNested)
        {
            // Assembly.GetTypes loads every type, including non-public ones. The loop then keeps
            // only public types, and only top-level types when noNested is set. The filtering is
            // lazy and runs while the caller enumerates.
            Type[] types = a.GetTypes();

            foreach (Type t in types)
            {
                string msg;
                if (!CheckType(t, noNested, out msg)) continue;
                yield return t;
            }
            yield break;
        }

        /// <summary>
        /// Liefert alle verschachtelten Typen eines Typs.
        /// </summary>
        /// <param name="t">Der Basistyp.</param>
        /// <returns>Die erkannten verschachtelten Typen.</returns>
        public static IEnumerable<Type> GetTypes(Type t)
        {
            // GetNestedTypes without flags returns public nested types. They still go through
            // CheckType, with nesting allowed.
            Type[] types = t.GetNestedTypes();

            foreach (Type t2 in types)
            {
                string msg;
                if (!CheckType(t2, false, out msg)) continue;
                yield return t2;
            }
            yield break;
        }

        #endregion

        #region GetConstructors

        /// <summary>
        /// Gibt alle Konstruktoren eines Typs zurück.
        /// </summary>
        /// <param name="t">Der betreffende Typ.</param>
        /// <returns>Alle öffentlichen Konstruktoren des Typs.</returns>
        public static IEnumerable<System.Reflection.ConstructorInfo> GetConstructors(Type t)
        {
            // Only public instance constructors are requested, so static type initialisers are
            // never listed.
            System.Reflection.ConstructorInfo[] constructors = t.GetConstructors(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);

            foreach (System.Reflection.ConstructorInfo ci in constructors)
            {
                string msg;
                if (!CheckConstructor(ci, out msg)) continue;
                yield return ci;
            }
            yield break;
        }

        #endregion

        #region GetMethods (2)

        /// <summary>
        /// Gibt die Methoden eines Typs zurück.
        /// </summary>
        /// <param name="t">Der Typ.</param>
        /// <param name="mustBeStatic">Gibt an, ob die angegebenen Methoden
        /// statisch sein müssen.</param>
        /// <returns>Die die Filterung standhaltenden Methoden des Typtyps.</returns>
        public static IEnumerable<System.Reflection.MethodInfo> GetMethods(Type t, bool mustBeStatic)
        {
            const System.Reflection.BindingFlags ObjectFlags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public;
            const System.Reflection.BindingFlags StaticFlags = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public;

            // The binding flags already select either static or instance members. CheckMethod with
            // mustBeStatic then tests the same thing again, along with the accessor and generic
            // filters.
            System.Reflection.BindingFlags bindingFlags = mustBeStatic ? StaticFlags : ObjectFlags;
            System.Reflection.MethodInfo[] miList = t.GetMethods(bindingFlags);

            foreach (System.Reflection.MethodInfo mi in miList)
            {
                string msg;
                if (!CheckMethod(mi, mustBeStatic, out msg)) continue;
                yield return mi;
            }
            yield break;
        }

        /// <summary>
        /// Gibt die Methoden eines Typs zurück.
        /// </summary>
        /// <param name="t">Der Typ.</param>
        /// <returns>Alle Methoden.</returns>
        public static IEnumerable<System.Reflection.MethodInfo> GetMethods(Type t)
        {
            const System.Reflection.BindingFlags ObjectFlags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public;
            const System.Reflection.BindingFlags StaticFlags = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public;

            // Requests both static and instance public methods. Only the general filter applies,
            // so the static ones are not removed.
            System.Reflection.BindingFlags bindingFlags = ObjectFlags | StaticFlags;
            System.Reflection.MethodInfo[] miList = t.GetMethods(bindingFlags);

            foreach (System.Reflection.MethodInfo mi in miList)
            {
                string msg;
                if (!CheckMethod(mi, out msg)) continue;
                yield return mi;
            }
            yield break;
        }

        #endregion

        #region GetProperties (3)

        /// <summary>
        /// Gibt die Eigenschaften eines Typs zurück.
        /// </summary>
        /// <param name="t">Der Typ.</param>
        /// <param name="mustBeStatic">Gibt an, ob die angegebenen Eigenschaften
        /// statisch sein müssen.</param>
        /// <param name="writeable">Gibt an, ob die Eigenschaft schreibbar sein muss.</param>
        /// <returns>Die die Filterung standhaltenden Eigenschaften des Typs.</returns>
        public static IEnumerable<System.Reflection.PropertyInfo> GetProperties(Type t, bool mustBeStatic, bool writeable)
        {
            const System.Reflection.BindingFlags ObjectFlags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public;
            const System.Reflection.BindingFlags StaticFlags = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public;

            System.Reflection.BindingFlags bindingFlags = mustBeStatic ? StaticFlags : ObjectFlags;
            System.Reflection.PropertyInfo[] piList = t.GetProperties(bindingFlags);

            foreach (System.Reflection.PropertyInfo pi in piList)
            {
                string msg;
                // writeable = true keeps only properties with a public setter, ignoring the
                // getter. Otherwise only properties with a public getter are kept.
                if (writeable)
                {
                    if (!CheckPropertySet(pi, mustBeStatic, out msg)) continue;
                }
                else
                {
                    if (!CheckPropertyGet(pi, mustBeStatic, out msg)) continue;
                }

                yield return pi;
            }
            yield break;
        }

        /// <summary>
        /// Gibt die Eigenschaften eines Typs zurück.
        /// </summary>
        /// <param name="t">Der Typ.</param>
        /// <param name="mustBeStatic">Gibt an, ob die angegebenen Eigenschaften
        /// statisch sein müssen.</param>
        /// <returns>Die die Filterung standhaltenden Eigenschaften des Typs.</returns>
        public static IEnumerable<System.Reflection.PropertyInfo> GetProperties(Type t, bool mustBeStatic)
        {
            const System.Reflection.BindingFlags ObjectFlags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public;
            const System.Reflection.BindingFlags StaticFlags = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public;

            System.Reflection.BindingFlags bindingFlags = mustBeStatic ? StaticFlags : ObjectFlags;
            System.Reflection.PropertyInfo[] piList = t.GetProperties(bindingFlags);

            foreach (System.Reflection.PropertyInfo pi in piList)
            {
                string msg;
                // A property is kept if it can be either read or written publicly. Both checks
                // fail only when neither accessor is public.
                if (!CheckPropertyGet(pi, mustBeStatic, out msg) &&
                    !CheckPropertySet(pi, mustBeStatic, out msg)) continue;

                yield return pi;
            }
            yield break;
        }

        /// <summary>
        /// Gibt die Eigenschaften eines Typs zurück.
        /// </summary>
        /// <param name="t">Der Typ.</param>
        /// <returns>Alle Eigenschaften des Typs.</returns>
        public static IEnumerable<System.Reflection.PropertyInfo> GetProperties(Type t)
        {
            const System.Reflection.BindingFlags ObjectFlags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public;
            const System.Reflection.BindingFlags StaticFlags = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public;

            System.Reflection.BindingFlags bindingFlags = ObjectFlags | StaticFlags;
            System.Reflection.PropertyInfo[] piList = t.GetProperties(bindingFlags);

            foreach (System.Reflection.PropertyInfo pi in piList)
            {
                string msg;
                // Same rule as above, for static and instance properties together: at least one
                // public accessor is needed.
                if (!CheckPropertySet(pi, out msg) &&
                    !CheckPropertyGet(pi, out msg)) continue;

                yield return pi;
            }
            yield break;
        }

        #endregion

        #region GetFields (3)

        /// <summary>
        /// Gibt die Felder einer Instanz zurück.
        /// </summary>
        /// <param name="t">Der Typ.</param>
        /// <param name="mustBeStatic">Gibt an, ob die angegebenen Felder
        /// statisch sein müssen.</param>
        /// <param name="writeable">Gibt an, ob die Felder schreibbar sein müssen.</param>
        /// <returns>Die die Filterung standhaltenden Felder der Instanz.</returns>
        public static IEnumerable<System.Reflection.FieldInfo> GetFields(Type t, bool mustBeStatic, bool writeable)
        {
            const System.Reflection.BindingFlags ObjectFlags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public;
            const System.Reflection.BindingFlags StaticFlags = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public;

            // Fields are selected by static or instance binding. CheckField then adds the optional
            // writability test, which drops readonly fields and constants.
            System.Reflection.BindingFlags bindingFlags = mustBeStatic ? StaticFlags : ObjectFlags;
            System.Reflection.FieldInfo[] fiList = t.GetFields(bindingFlags);

            foreach (System.Reflection.FieldInfo fi in fiList)
            {
                string msg;
                if (!CheckField(fi, mustBeStatic, writeable, out msg)) continue;
                yield return fi;
            }
            yield break;
        }

        /// <summary>
        /// Gibt die Felder einer Instanz zurück.
        /// </summary>
        /// <param name="t">Der Typ.</param>
        /// <param name="mustBeStatic">Gibt an, ob die angegebenen Felder
        /// statisch sein müssen.</param>
        /// <returns>Die die Filterung standhaltenden Felder der Instanz.</returns>
        public static IEnumerable<System.Reflection.FieldInfo> GetFields(Type t, bool mustBeStatic)
        {
            const System.Reflection.BindingFlags ObjectFlags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public;
            const System.Reflection.BindingFlags StaticFlags = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public;

            System.Reflection.BindingFlags bindingFlags = mustBeStatic ? StaticFlags : ObjectFlags;
            System.Reflection.FieldInfo[] fiList = t.GetFields(bindingFlags);

            foreach (System.Reflection.FieldInfo fi in fiList)
            {
                string msg;
                if (!CheckField(fi, mustBeStatic, out msg)) continue;
                yield return fi;
            }
            yield break;
        }

        /// <summary>
        /// Gibt die Felder einer Instanz zurück.
        /// </summary>
        /// <param name="t">Der Typ.</param>
        /// <returns>Alle Felder der Instanz.</returns>
        public static IEnumerable<System.Reflection.FieldInfo> GetFields(Type t)
        {
            const System.Reflection.BindingFlags ObjectFlags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public;
            const System.Reflection.BindingFlags StaticFlags = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public;

            // Static and instance public fields together, including constants and enum items.
            System.Reflection.BindingFlags bindingFlags = ObjectFlags | StaticFlags;
            System.Reflection.FieldInfo[] fiList = t.GetFields(bindingFlags);

            foreach (System.Reflection.FieldInfo fi in fiList)
            {
                string msg;
                if (!CheckField(fi, out msg)) continue;
                yield return fi;
            }
            yield break;
        }

        #endregion

        #region GetEvents

        /// <summary>
        /// Gibt die Ereignisse der Instanz zurück.
        /// </summary>
        /// <param name="t">Der zu prüfende Typ.</param>
        /// <param name="mustBeStatic">Gibt an, ob die Ereignisse statisch sein sollen.</param>
        /// <returns>Die gefundenen Ereignisse.</returns>
        public static IEnumerable<System.Reflection.EventInfo> GetEvents(Type t, bool mustBeStatic)
        {
            const System.Reflection.BindingFlags ObjectFlags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public;
            const System.Reflection.BindingFlags StaticFlags = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public;

            // The binding flags pick static or instance events. CheckEvent then tests the add
            // accessor again.
            System.Reflection.BindingFlags bindingFlags = mustBeStatic ? StaticFlags : ObjectFlags;
            System.Reflection.EventInfo[] eiList = t.GetEvents(bindingFlags);

            foreach (System.Reflection.EventInfo ei in eiList)
            {
                string msg;
                if (!CheckEvent(ei, mustBeStatic, out msg)) continue;
                yield return ei;
            }
            yield break;
        }

        /// <summary>
        /// Gibt die Ereignisse der Instanz zurück.
        /// </summary>
        /// <param name="t">Der zu prüfende Typ.</param>
        /// <returns>Alle Ereignisse.</returns>
        public static IEnumerable<System.Reflection.EventInfo> GetEvents(Type t)
        {
            const System.Reflection.BindingFlags ObjectFlags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public;
            const System.Reflection.BindingFlags StaticFlags = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public;

            System.Reflection.BindingFlags bindingFlags = ObjectFlags | StaticFlags;
            System.Reflection.EventInfo[] eiList = t.GetEvents(bindingFlags);

            foreach (System.Reflection.EventInfo ei in eiList)
            {
                string msg;
                if (!CheckEvent(ei, out msg)) continue;
                yield return ei;
            }
            yield break;
        }

        #endregion

        #region GetMember

        /// <summary>
        /// Gibt alle Mitglieder eines Typs zurück.
        /// </summary>
        /// <param name="t">Der zu prüfende Typ.</param>
        /// <returns>Die gefundenen Mitglieder.</returns>
        public static IEnumerable<System.Reflection.MemberInfo> GetMember(Type t)
        {
            // Lists only public instance fields, then properties, then methods, in that order.
            // Constructors, events and static members are never included. The enumeration is lazy,
            // so reflection runs only while the caller iterates.
            string msg;

            System.Reflection.FieldInfo[] fiList;
            fiList = t.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);

            foreach (System.Reflection.FieldInfo fi in fiList)
            {
                if (!CheckField(fi, false, out msg)) continue;
                yield return fi;
            }

            System.Reflection.PropertyInfo[] piList;
            piList = t.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);

            foreach (System.Reflection.PropertyInfo pi in piList)
            {
                // As in GetProperties, a property needs at least one public accessor, and that
                // accessor must be an instance accessor.
                if (!CheckPropertyGet(pi, false, out msg) &&
                    !CheckPropertySet(pi, false, out msg)) continue;
                
                yield return pi;
            }

            System.Reflection.MethodInfo[] miList;
            miList = t.GetMethods(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);

            foreach (System.Reflection.MethodInfo mi in miList)
            {
                // Accessor methods are dropped here, so the properties above are not repeated as
                // get_ and set_ methods.
                if (!CheckMethod(mi, false, out msg)) continue;
                yield return mi;
            }

            yield break;
        }

        #endregion

    }

}
