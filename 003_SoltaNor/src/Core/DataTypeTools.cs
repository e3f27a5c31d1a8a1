/*
 * Decides whether a value of one type can become another, and performs that conversion, both for
 * wiring output ports to input ports and for converting plain values. A static list of
 * ITypeConverter objects is shared by all callers. The static constructor fills it once, and it
 * can be changed at run time. IsAssignableWithConversion and DoConversion both walk the list in
 * registration order and take the first converter whose CheckSupport accepts the (target, source)
 * pair. MatchConnectionDataType builds on IsAssignableWithConversion to choose an input type for a
 * connection, and BuildTypeName turns a Type into a readable display name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace SoltaNor.Core
{
	/// <summary>
	/// Werkzeugklasse für Datentypen.
	/// </summary>
	public static class DataTypeTools
	{
		#region Private Felder

		/// <summary>
		/// Entry order matters, because every lookup stops at the first converter that accepts a
		/// pair.
		/// </summary>
		private static readonly List<ITypeConverter> converter;

		#endregion Private Felder

		#region Konstruktoren

		/// <summary>
		/// Klassenkonstruktor, initialisiert die statischen Klassenmitglieder.
		/// </summary>
		static DataTypeTools()
		{
			// The list must exist before InitializeDefaultConverter runs, since
			// RegisterTypeConverter reads it.
			converter = new List<ITypeConverter>();
			InitializeDefaultConverter();
		}

		#endregion Konstruktoren

		#region Private Methoden

		/// <summary>
		/// Registers 19 built-in converters, so CountTypeConverters is 19 until the list is
		/// changed. The order decides which converter wins when more than one accepts a pair.
		/// ImplicitCastConverter precedes DecimalConverter, so int to decimal goes through
		/// decimal's public op_Implicit(int) rather than Convert.ToDecimal. Long declares no such
		/// operator, so int to long falls through to Int64Converter.
		/// </summary>
		private static void InitializeDefaultConverter()
		{
			// Konverter registrieren
			RegisterTypeConverter(new StringConverter());
			RegisterTypeConverter(new EnumConverter());
			RegisterTypeConverter(new Int32Converter());
			RegisterTypeConverter(new ByteConverter());
			RegisterTypeConverter(new SingleConverter());
			RegisterTypeConverter(new DoubleConverter());
			RegisterTypeConverter(new BooleanConverter());
			RegisterTypeConverter(new ImplicitCastConverter());
			RegisterTypeConverter(new ExplicitCastConverter());
			RegisterTypeConverter(new Int16Converter());
			RegisterTypeConverter(new Int64Converter());
			RegisterTypeConverter(new DecimalConverter());
			RegisterTypeConverter(new SByteConverter());
			RegisterTypeConverter(new UInt16Converter());
			RegisterTypeConverter(new UInt32Converter());
			RegisterTypeConverter(new UInt64Converter());
			RegisterTypeConverter(new CharConverter());
			RegisterTypeConverter(new DateTimeConverter());
			RegisterTypeConverter(new ResourceDescriptorConverter());
		}

		#endregion Private Methoden

		#region Öffentliche Eigenschaften

		/// <summary>
		/// Ermittelt die Anzahl der verfügbaren Datentypkonvertierungsklassen.
		/// </summary>
		public static int CountTypeConverters
		{
			get { return converter.Count; }
		}

		#endregion Öffentliche Eigenschaften

		#region Öffentliche Methoden

		/// <summary>
		/// Registriert einen Datentyp-Konvertierer.
		/// </summary>
		/// <param name="typeConverter">Der Konvertierer.</param>
		/// <exception cref="System.ArgumentNullException">Der Übergabeparameter typeConverter ist null.</exception>
		/// <exception cref="System.ArgumentException">Der Datentypkonvertierer ist bereits registriert.</exception>
		public static void RegisterTypeConverter(ITypeConverter typeConverter)
		{
			if (typeConverter == null)
				throw new ArgumentNullException("typeConverter");
			// Contains uses Equals, and the converter classes defined here don't override it. A
			// second instance of the same class is therefore accepted; only the very same instance
			// is rejected.
			if (converter.Contains(typeConverter))
				throw new ArgumentException("Der Datentyp-Konverter ist bereits registriert.", "typeConverter");
			// Appended at the end, so a newly registered converter is consulted only after every
			// earlier one has declined the pair.
			converter.Add(typeConverter);
		}

		/// <summary>
		/// Entfernt einen registrierten Datentyp-Konvertierer.
		/// </summary>
		/// <param name="typeConverter">Der Konvertierer.</param>
		/// <exception cref="System.ArgumentNullException">Der Übergabeparameter typeConverter ist null.</exception>
		/// <exception cref="System.ArgumentException">Der Datentypkonvertierer ist nicht registriert.</exception>
		public static void UnregisterTypeConverter(ITypeConverter typeConverter)
		{
			if (typeConverter == null)
				throw new ArgumentNullException("typeConverter");
			if (!converter.Contains(typeConverter))
				throw new ArgumentException("Der Datentyp-Konverter ist nicht registriert.", "typeConverter");
			converter.Remove(typeConverter);
		}

		/// <summary>
		/// Entfernt alle registrierten Datentyp-Konvertierer.
		/// </summary>
		public static void UnregisterAllTypeConverter()
		{
			// Removes the built-in converters as well. Afterwards IsAssignableWithConversion
			// relies on IsAssignableFrom alone, and DoConversion throws NotSupportedException for
			// every value. The built-ins are private nested classes added only by the static
			// constructor, so outside code can't register them again.
			converter.Clear();
		}

		/// <summary>
		/// Ermittelt den Anzeigenamen für den übergebenen Datentyp.
		/// </summary>
		/// <param name="type">Der Typ, für den der Name ermittelt werden soll.</param>
		public static string BuildTypeName(Type type)
		{
			// A type that is not generic, not an interface and not an array keeps its plain Name,
			// e.g. Int32.
			string typeName = type.Name;
			if (type.IsGenericType)
			{
				// A generic type's Name carries a backtick and its arity, e.g. List`1. The part
				// before the backtick plus the recursively built argument names gives List(Int32)
				// for List<int> and Dictionary(String, Int32) for Dictionary<string, int>.
				typeName = type.Name.Substring(0, type.Name.IndexOf("`")) + "(";
				bool first = true;
				foreach (Type argument in type.GetGenericArguments())
				{
					if (first)
						first = false;
					else
						typeName += ", ";
					typeName += BuildTypeName(argument);
				}
				typeName += ")";
			}
			if (type.IsInterface)
			{
				if (type.Name.StartsWith("I") &&
					char.IsUpper(type.Name[1]))
				{
					typeName = typeName.Substring(1);
				}
				typeName += "-Schnittstelle";
			}
			// For an array, everything built so far is replaced by the element type's plain Name.
			// So int[] gives Int32-Array, and List<int>[] gives List`1-Array.
			if (type.IsArray)
				typeName = type.GetElementType().Name + "-Array";
			return typeName;
		}

		/// <summary>
		/// Prüft, ob 2 Ports vom Datenstyp her miteinander verbunden werden können. Der jeweils höchste im Port eingestellte
		/// Datentyp wird zurückgegeben.
		/// </summary>
		public static bool MatchConnectionDataType(InPort inPort, OutPort outPort, out Type selectedType)
		{
			selectedType = null;
			// Ports on the same parent never match, so a node can't be connected to itself;
			// selectedType stays null in that case.
			if (inPort.Parent != outPort.Parent)
			{
				Type[] inTypesList = inPort.SupportedTypes;
				int inTypesCount = inTypesList.Length;
				Type outType = outPort.SupportedType;
				// "Void"-Datenports
				if (outType == null && inTypesCount == 0)
					return true;
				// A typeless output can't feed an input that declares types.
				if (outType == null)
					return false;
				// An input that declares no types accepts any typed output and takes on the
				// output's type.
				if (inTypesCount == 0)
				{
					selectedType = outType;
					return true;
				}
				// zuerst auf identische Typen testen
				for (int i = 0; i < inTypesCount; i++)
				{
					// Direct assignability is tried across the whole list before any conversion is
					// considered. The first hit in list order wins.
					if (inTypesList[i].IsAssignableFrom(outType))
					{
						selectedType = inTypesList[i];
						return true;
					}
				}
				// dann auf natürliche Konversionen (implizite und explizite Castings) testen
				for (int i = 0; i < inTypesCount; i++)
				{
					// Example: with inputs [int, string] and a double output, the first pass finds
					// neither int nor string assignable from double. Here int comes first and
					// Int32Converter accepts double, so selectedType is int.
					if (IsAssignableWithConversion(inTypesList[i], outType))
					{
						selectedType = inTypesList[i];
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Prüft, ob eine Wertzuweisung in einen bestimmten Datentyp durch Konvertierung möglich ist.
		/// </summary>
		public static bool IsAssignableWithConversion(Type to, Type from)
		{
			// Checked first, so reference-compatible pairs succeed even when no converter is
			// registered.
			if (to.IsAssignableFrom(from))
				return true;

			// Only reports that some converter accepts the pair; no conversion runs, so a later
			// DoConversion can still throw for particular values.
			return converter.Find(delegate(ITypeConverter c)
			{
				return c.CheckSupport(to, from);
			}) != null;
		}

		/// <summary>
		/// Erzeugt durch verschiedene Konvertierungsmöglichkeiten ein Objekt des angeforderten Typs.
		/// </summary>
		public static object DoConversion(object o, Type targetType)
		{
			if (o == null)
				throw new ArgumentNullException("o");
			// There is no IsAssignableFrom shortcut here: a value already of the target type is
			// converted only if a converter accepts the pair. The lookup uses the runtime type of
			// o.
			ITypeConverter foundConverter = converter.Find(delegate(ITypeConverter c)
			{
				return c.CheckSupport(targetType, o.GetType());
			});
			if (foundConverter == null)
				throw new NotSupportedException(Properties.Resources.DataTypeTools_DoConversion_NotSupported);
			// Exceptions from the chosen converter pass through unchanged, such as
			// OverflowException or FormatException from System.Convert.
			return foundConverter.DoConversion(o, targetType);
		}

		#endregion Öffentliche Methoden

		#region Private Methoden

		/// <summary>
		/// Looks for a public static op_Implicit declared on the target type, then on the source
		/// type. Its return type and single parameter type must equal to and from exactly; base
		/// classes and interfaces don't count. Null means no such operator exists.
		/// </summary>
		private static MethodInfo GetImplicitCast(Type to, Type from)
		{
			foreach (MethodInfo mInfo in to.GetMethods(BindingFlags.Public | BindingFlags.Static))
			{
				ParameterInfo[] pInfo = mInfo.GetParameters();
				if (mInfo.Name == "op_Implicit" &&
					mInfo.ReturnType == to &&
					pInfo.Length == 1 &&
					pInfo[0].ParameterType == from)
				{
					return mInfo;
				}
			}
			// Operators may be declared on either type, so searching the source second finds
			// conversions that only the source type declares.
			foreach (MethodInfo mInfo in from.GetMethods(BindingFlags.Public | BindingFlags.Static))
			{
				ParameterInfo[] pInfo = mInfo.GetParameters();
				if (mInfo.Name == "op_Implicit" &&
					mInfo.ReturnType == to &&
					pInfo.Length == 1 &&
					pInfo[0].ParameterType == from)
				{
					return mInfo;
				}
			}
			return null;
		}

		/// <summary>
		/// Mirrors GetImplicitCast with op_Explicit. Conversions that C# only allows with a written
		/// cast are therefore also offered without one.
		/// </summary>
		private static MethodInfo GetExplicitCast(Type to, Type from)
		{
			foreach (MethodInfo mInfo in to.GetMethods(BindingFlags.Public | BindingFlags.Static))
			{
				ParameterInfo[] pInfo = mInfo.GetParameters();
				if (mInfo.Name == "op_Explicit" &&
					mInfo.ReturnType == to &&
					pInfo.Length == 1 &&
					pInfo[0].ParameterType == from)
				{
					return mInfo;
				}
			}
			foreach (MethodInfo mInfo in from.GetMethods(BindingFlags.Public | BindingFlags.Static))
			{
				ParameterInfo[] pInfo = mInfo.GetParameters();
				if (mInfo.Name == "op_Explicit" &&
					mInfo.ReturnType == to &&
					pInfo.Length == 1 &&
					pInfo[0].ParameterType == from)
				{
					return mInfo;
				}
			}
			return null;
		}

		#endregion Private Methoden

		#region Darunterliegende Klassen vom Typen ITypeConverter

		/// <summary>
		/// Der Konvertierer für bool-Datentypen
		/// </summary>
		private class BooleanConverter : ITypeConverter
		{
			/// <summary>
			/// Accepts a fixed set of source types: bool, all eight built-in integer types, float,
			/// double, decimal, char, string and DateTime. The numeric, char and DateTime
			/// converters below share the same list.
			/// </summary>
			public bool CheckSupport(Type to, Type from)
			{
				return to == typeof(bool) &&
					(from == typeof(bool) || from == typeof(byte) || from == typeof(short) || from == typeof(int) ||
					from == typeof(long) || from == typeof(float) || from == typeof(double) || from == typeof(decimal) ||
					from == typeof(sbyte) || from == typeof(ushort) || from == typeof(uint) || from == typeof(ulong) ||
					from == typeof(char) || from == typeof(string) || from == typeof(DateTime));
			}
			/// <summary>
			/// Convert.ToBoolean decides the result. Zero is false and any other number is true,
			/// and strings must read True or False, ignoring case. Char and DateTime sources throw
			/// InvalidCastException.
			/// </summary>
			public object DoConversion(object o, Type to)
			{
				return Convert.ToBoolean(o);
			}
		}

		/// <summary>
		/// Der Konvertierer für byte-Datentypen
		/// </summary>
		private class ByteConverter : ITypeConverter
		{
			public bool CheckSupport(Type to, Type from)
			{
				return to == typeof(byte) &&
					(from == typeof(bool) || from == typeof(byte) || from == typeof(short) || from == typeof(int) ||
					from == typeof(long) || from == typeof(float) || from == typeof(double) || from == typeof(decimal) ||
					from == typeof(sbyte) || from == typeof(ushort) || from == typeof(uint) || from == typeof(ulong) ||
					from == typeof(char) || from == typeof(string) || from == typeof(DateTime));
			}
			public object DoConversion(object o, Type to)
			{
				// Values outside 0..255 throw OverflowException, e.g. 300 or -1. Floating values
				// are rounded to nearest with ties to even, so 2.5 gives 2 and 3.5 gives 4.
				return Convert.ToByte(o);
			}
		}

		/// <summary>
		/// Der Konvertierer für short-Datentypen
		/// </summary>
		private class Int16Converter : ITypeConverter
		{
			public bool CheckSupport(Type to, Type from)
			{
				return to == typeof(short) &&
					(from == typeof(bool) || from == typeof(byte) || from == typeof(short) || from == typeof(int) ||
					from == typeof(long) || from == typeof(float) || from == typeof(double) || from == typeof(decimal) ||
					from == typeof(sbyte) || from == typeof(ushort) || from == typeof(uint) || from == typeof(ulong) ||
					from == typeof(char) || from == typeof(string) || from == typeof(DateTime));
			}
			public object DoConversion(object o, Type to)
			{
				return Convert.ToInt16(o);
			}
		}

		/// <summary>
		/// Der Konvertierer für int-Datentypen
		/// </summary>
		private class Int32Converter : ITypeConverter
		{
			public bool CheckSupport(Type to, Type from)
			{
				return to == typeof(int) &&
					(from == typeof(bool) || from == typeof(byte) || from == typeof(short) || from == typeof(int) ||
					from == typeof(long) || from == typeof(float) || from == typeof(double) || from == typeof(decimal) ||
					from == typeof(sbyte) || from == typeof(ushort) || from == typeof(uint) || from == typeof(ulong) ||
					from == typeof(char) || from == typeof(string) || from == typeof(DateTime));
			}
			public object DoConversion(object o, Type to)
			{
				// String input is parsed with the current culture and must be a whole number: "12"
				// works, but "12.5" throws FormatException.
				return Convert.ToInt32(o);
			}
		}

		/// <summary>
		/// Der Konvertierer für long-Datentypen
		/// </summary>
		private class Int64Converter : ITypeConverter
		{
			public bool CheckSupport(Type to, Type from)
			{
				return to == typeof(long) &&
					(from == typeof(bool) || from == typeof(byte) || from == typeof(short) || from == typeof(int) ||
					from == typeof(long) || from == typeof(float) || from == typeof(double) || from == typeof(decimal) ||
					from == typeof(sbyte) || from == typeof(ushort) || from == typeof(uint) || from == typeof(ulong) ||
					from == typeof(char) || from == typeof(string) || from == typeof(DateTime));
			}
			public object DoConversion(object o, Type to)
			{
				return Convert.ToInt64(o);
			}
		}

		/// <summary>
		/// Der Konvertierer für float-Datentypen
		/// </summary>
		private class SingleConverter : ITypeConverter
		{
			public bool CheckSupport(Type to, Type from)
			{
				return to == typeof(float) &&
					(from == typeof(bool) || from == typeof(byte) || from == typeof(short) || from == typeof(int) ||
					from == typeof(long) || from == typeof(float) || from == typeof(double) || from == typeof(decimal) ||
					from == typeof(sbyte) || from == typeof(ushort) || from == typeof(uint) || from == typeof(ulong) ||
					from == typeof(char) || from == typeof(string) || from == typeof(DateTime));
			}
			public object DoConversion(object o, Type to)
			{
				// Converting from double or decimal can lose precision without any exception.
				return Convert.ToSingle(o);
			}
		}

		/// <summary>
		/// Der Konvertierer für double-Datentypen
		/// </summary>
		private class DoubleConverter : ITypeConverter
		{
			public bool CheckSupport(Type to, Type from)
			{
				return to == typeof(double) &&
					(from == typeof(bool) || from == typeof(byte) || from == typeof(short) || from == typeof(int) ||
					from == typeof(long) || from == typeof(float) || from == typeof(double) || from == typeof(decimal) ||
					from == typeof(sbyte) || from == typeof(ushort) || from == typeof(uint) || from == typeof(ulong) ||
					from == typeof(char) || from == typeof(string) || from == typeof(DateTime));
			}
			public object DoConversion(object o, Type to)
			{
				return Convert.ToDouble(o);
			}
		}

		/// <summary>
		/// Der Konvertierer für decimal-Datentypen
		/// </summary>
		private class DecimalConverter : ITypeConverter
		{
			public bool CheckSupport(Type to, Type from)
			{
				return to == typeof(decimal) &&
					(from == typeof(bool) || from == typeof(byte) || from == typeof(short) || from == typeof(int) ||
					from == typeof(long) || from == typeof(float) || from == typeof(double) || from == typeof(decimal) ||
					from == typeof(sbyte) || from == typeof(ushort) || from == typeof(uint) || from == typeof(ulong) ||
					from == typeof(char) || from == typeof(string) || from == typeof(DateTime));
			}
			public object DoConversion(object o, Type to)
			{
				// Double or float values beyond decimal's range throw OverflowException.
				return Convert.ToDecimal(o);
			}
		}

		/// <summary>
		/// Der Konvertierer für sbyte-Datentypen
		/// </summary>
		private class SByteConverter : ITypeConverter
		{
			public bool CheckSupport(Type to, Type from)
			{
				return to == typeof(sbyte) &&
					(from == typeof(bool) || from == typeof(byte) || from == typeof(short) || from == typeof(int) ||
					from == typeof(long) || from == typeof(float) || from == typeof(double) || from == typeof(decimal) ||
					from == typeof(sbyte) || from == typeof(ushort) || from == typeof(uint) || from == typeof(ulong) ||
					from == typeof(char) || from == typeof(string) || from == typeof(DateTime));
			}
			public object DoConversion(object o, Type to)
			{
				// Only values in -128..127 fit; anything else throws OverflowException.
				return Convert.ToSByte(o);
			}
		}

		/// <summary>
		/// Der Konvertierer für ushort-Datentypen
		/// </summary>
		private class UInt16Converter : ITypeConverter
		{
			public bool CheckSupport(Type to, Type from)
			{
				return to == typeof(ushort) &&
					(from == typeof(bool) || from == typeof(byte) || from == typeof(short) || from == typeof(int) ||
					from == typeof(long) || from == typeof(float) || from == typeof(double) || from == typeof(decimal) ||
					from == typeof(sbyte) || from == typeof(ushort) || from == typeof(uint) || from == typeof(ulong) ||
					from == typeof(char) || from == typeof(string) || from == typeof(DateTime));
			}
			public object DoConversion(object o, Type to)
			{
				return Convert.ToUInt16(o);
			}
		}

		/// <summary>
		/// Der Konvertierer für uint-Datentypen
		/// </summary>
		private class UInt32Converter : ITypeConverter
		{
			public bool CheckSupport(Type to, Type from)
			{
				return to == typeof(uint) &&
					(from == typeof(bool) || from == typeof(byte) || from == typeof(short) || from == typeof(int) ||
					from == typeof(long) || from == typeof(float) || from == typeof(double) || from == typeof(decimal) ||
					from == typeof(sbyte) || from == typeof(ushort) || from == typeof(uint) || from == typeof(ulong) ||
					from == typeof(char) || from == typeof(string) || from == typeof(DateTime));
			}
			public object DoConversion(object o, Type to)
			{
				// Negative inputs throw OverflowException, as they do for the other unsigned
				// targets.
				return Convert.ToUInt32(o);
			}
		}

		/// <summary>
		/// Der Konvertierer für ulong-Datentypen
		/// </summary>
		private class UInt64Converter : ITypeConverter
		{
			public bool CheckSupport(Type to, Type from)
			{
				return to == typeof(ulong) &&
					(from == typeof(bool) || from == typeof(byte) || from == typeof(short) || from == typeof(int) ||
					from == typeof(long) || from == typeof(float) || from == typeof(double) || from == typeof(decimal) ||
					from == typeof(sbyte) || from == typeof(ushort) || from == typeof(uint) || from == typeof(ulong) ||
					from == typeof(char) || from == typeof(string) || from == typeof(DateTime));
			}
			public object DoConversion(object o, Type to)
			{
				return Convert.ToUInt64(o);
			}
		}

		/// <summary>
		/// Der Konvertierer für char-Datentypen
		/// </summary>
		private class CharConverter : ITypeConverter
		{
			public bool CheckSupport(Type to, Type from)
			{
				return to == typeof(char) &&
					(from == typeof(bool) || from == typeof(byte) || from == typeof(short) || from == typeof(int) ||
					from == typeof(long) || from == typeof(float) || from == typeof(double) || from == typeof(decimal) ||
					from == typeof(sbyte) || from == typeof(ushort) || from == typeof(uint) || from == typeof(ulong) ||
					from == typeof(char) || from == typeof(string) || from == typeof(DateTime));
			}
			public object DoConversion(object o, Type to)
			{
				// Only integers in 0..65535 and one-character strings convert. Bool, float,
				// double, decimal and DateTime sources throw InvalidCastException.
				return Convert.ToChar(o);
			}
		}

		/// <summary>
		/// Der Konvertierer für string-Datentypen
		/// </summary>
		private class StringConverter : ITypeConverter
		{
			public bool CheckSupport(Type to, Type from)
			{
				// Accepts every source type as long as the target is string.
				return to == typeof(string);
			}
			public object DoConversion(object o, Type to)
			{
				if (o == null)
					return null;
				// Null yields null here, though the outer DoConversion rejects null before any
				// converter is reached.
				return o.ToString();
			}
		}

		/// <summary>
		/// Der Konvertierer für DateTime-Datentypen
		/// </summary>
		private class DateTimeConverter : ITypeConverter
		{
			public bool CheckSupport(Type to, Type from)
			{
				return to == typeof(DateTime) &&
					(from == typeof(bool) || from == typeof(byte) || from == typeof(short) || from == typeof(int) ||
					from == typeof(long) || from == typeof(float) || from == typeof(double) || from == typeof(decimal) ||
					from == typeof(sbyte) || from == typeof(ushort) || from == typeof(uint) || from == typeof(ulong) ||
					from == typeof(char) || from == typeof(string) || from == typeof(DateTime));
			}
			public object DoConversion(object o, Type to)
			{
				// Strings are parsed with the current culture.
				return Convert.ToDateTime(o);
			}
		}

		/// <summary>
		/// Der Konvertierer für enum-Datentypen
		/// </summary>
		private class EnumConverter : ITypeConverter
		{
			public bool CheckSupport(Type to, Type from)
			{
				// Only enum to string is accepted.
				return to == typeof(string) && from.IsEnum;
			}
			public object DoConversion(object o, Type to)
			{
				// Enum.GetName returns null for a value that matches no declared member, such as a
				// combination of flags.
				if (to == typeof(string))
					return Enum.GetName(o.GetType(), o);
				return null;
			}
		}

		/// <summary>
		/// Der Konvertierer für ressourcenbasierte Datentypen
		/// </summary>
		private class ResourceDescriptorConverter : ITypeConverter
		{
			public bool CheckSupport(Type to, Type from)
			{
				// The source must be string, and the target exactly one of the three types.
				return from == typeof(string) &&
					(to == typeof(System.IO.FileInfo) || to == typeof(System.IO.DirectoryInfo) || to == typeof(Uri));
			}
			public object DoConversion(object o, Type to)
			{
				// new Uri throws UriFormatException for text that isn't an absolute URI, such as a
				// bare relative path. FileInfo and DirectoryInfo accept relative paths.
				if (to == typeof(System.IO.FileInfo))
					return new System.IO.FileInfo((string)o);
				else if (to == typeof(System.IO.DirectoryInfo))
					return new System.IO.DirectoryInfo((string)o);
				else if (to == typeof(Uri))
					return new Uri((string)o);
				else
					throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Der Konvertierer für implizite Casts
		/// </summary>
		private class ImplicitCastConverter : ITypeConverter
		{
			public bool CheckSupport(Type to, Type from)
			{
				// CheckSupport uses the source type passed in, while DoConversion looks the
				// operator up again from the value's runtime type. Through
				// DataTypeTools.DoConversion both are the same type.
				return (GetImplicitCast(to, from) != null);
			}
			public object DoConversion(object o, Type to)
			{
				if (o == null)
					return null;
				// Null here means the runtime type has no exactly matching operator; null is
				// returned instead of throwing.
				MethodInfo cInfo = GetImplicitCast(to, o.GetType());
				if (cInfo == null)
					return null;
				// Invoked as a static method with the value as its only argument. Exceptions
				// thrown by the operator surface wrapped in TargetInvocationException.
				return cInfo.Invoke(null, new object[] { o });
			}
		}

		/// <summary>
		/// Der Konvertierer für explizite Casts
		/// </summary>
		private class ExplicitCastConverter : ITypeConverter
		{
			public bool CheckSupport(Type to, Type from)
			{
				// Same lookup as ImplicitCastConverter, with op_Explicit.
				return (GetExplicitCast(to, from) != null);
			}
			public object DoConversion(object o, Type to)
			{
				if (o == null)
					return null;
				MethodInfo cInfo = GetExplicitCast(to, o.GetType());
				if (cInfo == null)
					return null;
				// Exceptions from the operator arrive wrapped in TargetInvocationException.
				return cInfo.Invoke(null, new object[] { o });
			}
		}

		#endregion Darunterliegende Klassen vom Typen ITypeConverter
	}
}
