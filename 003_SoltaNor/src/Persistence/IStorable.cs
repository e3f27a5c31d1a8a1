using System;
using System.Xml.Serialization;

namespace SoltaNor.Persistence
{
	/// <summary>
	/// Provides a way to read properties.
	/// </summary>
	public interface IPropertyReader
	{
		/// <summary>
		/// Determines whether the specified name contains any property value.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns>
		/// 	<c>true</c> if the specified name contains property; otherwise, <c>false</c>.
		/// </returns>
		bool ContainsProperty(string name);

		/// <summary>
		/// Reads the property as string.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="def">The default.</param>
		/// <returns></returns>
		string ReadPropertyAsString(string name, string def);

		/// <summary>
		/// Reads the property as boolean.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="def">The default.</param>
		/// <returns></returns>
		bool ReadPropertyAsBoolean(string name, bool def);
		
		/// <summary>
		/// Reads the property as byte.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="def">The default.</param>
		/// <returns></returns>
		byte ReadPropertyAsByte(string name, byte def);

		/// <summary>
		/// Reads the property as Int16.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="def">The default.</param>
		/// <returns></returns>
		short ReadPropertyAsInt16(string name, short def);
		
		/// <summary>
		/// Reads the property as Int32.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="def">The default.</param>
		/// <returns></returns>
		int ReadPropertyAsInt32(string name, int def);
		
		/// <summary>
		/// Reads the property as Int64.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="def">The default.</param>
		/// <returns></returns>
		long ReadPropertyAsInt64(string name, long def);
		
		/// <summary>
		/// Reads the property as Single.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="def">The default.</param>
		/// <returns></returns>
		float ReadPropertyAsSingle(string name, float def);
		
		/// <summary>
		/// Reads the property as Double.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="def">The default.</param>
		/// <returns></returns>
		double ReadPropertyAsDouble(string name, double def);
		
		/// <summary>
		/// Reads the property as decimal.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="def">The default.</param>
		/// <returns></returns>
		decimal ReadPropertyAsDecimal(string name, decimal def);
		
		/// <summary>
		/// Reads the property as enum.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="def">The default.</param>
		/// <param name="enumType">Type of the enum.</param>
		/// <returns></returns>
		Enum ReadPropertyAsEnum(string name, Enum def, Type enumType);

		/// <summary>
		/// Reads the property as enum.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="name">The name.</param>
		/// <param name="def">The default.</param>
		/// <returns></returns>
		T ReadPropertyAsEnum<T>(string name, T def);

		/// <summary>
		/// Reads the property as object.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="value">The value.</param>
		void ReadPropertyAsObject(string name, IXmlSerializable value);

		/// <summary>
		/// Reads the property as raw content.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="def">The default.</param>
		/// <returns></returns>
		string ReadPropertyRaw(string name, string def);
	}

	/// <summary>
	/// Provides a way to write properties.
	/// </summary>
	public interface IPropertyWriter
	{
		/// <summary>
		/// Writes the property.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="value">The value.</param>
		void WriteProperty(string name, string value);

		/// <summary>
		/// Writes the property.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="value">if set to <c>true</c> [value].</param>
		void WriteProperty(string name, bool value);

		/// <summary>
		/// Writes the property.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="value">The value.</param>
		void WriteProperty(string name, long value);

		/// <summary>
		/// Writes the property.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="value">The value.</param>
		void WriteProperty(string name, int value);

		/// <summary>
		/// Writes the property.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="value">The value.</param>
		void WriteProperty(string name, short value);

		/// <summary>
		/// Writes the property.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="value">The value.</param>
		void WriteProperty(string name, byte value);

		/// <summary>
		/// Writes the property.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="value">The value.</param>
		void WriteProperty(string name, float value);

		/// <summary>
		/// Writes the property.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="value">The value.</param>
		void WriteProperty(string name, double value);

		/// <summary>
		/// Writes the property.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="value">The value.</param>
		void WriteProperty(string name, decimal value);
		
		/// <summary>
		/// Writes the property enum.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="value">The value.</param>
		void WritePropertyEnum(string name, object value);

		/// <summary>
		/// Writes the property as object.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="value">The value.</param>
		void WritePropertyObject(string name, IXmlSerializable value);

		/// <summary>
		/// Writes the property raw.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="xml">The XML.</param>
		void WritePropertyRaw(string name, string xml);
	}

	/// <summary>
	/// Provides a generic way to flatten and structure objects.
	/// </summary>
	public interface IStorable
	{
		/// <summary>
		/// Fill the property storage, it is up to the implementing entity if it uses
		/// default restore values or not.
		/// </summary>
		/// <param name="pw">The property writer.</param>
		void OnStore(IPropertyWriter pw);

		/// <summary>
		/// Restores from the specified property reader.
		/// </summary>
		/// <param name="pr">The property reader.</param>
		void OnRestore(IPropertyReader pr);
	}
}
