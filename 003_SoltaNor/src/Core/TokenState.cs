using System;
using System.Xml.Serialization;
using SoltaNor.Model;

namespace SoltaNor.Core
{
	/// <summary>
	/// The state of the token.
	/// </summary>
	[Serializable]
	public enum TokenState
	{
		/// <summary>
		/// Valid, contains real data.
		/// </summary>
		Valid = 100,

		/// <summary>
		/// Invalid, contains no real data.
		/// </summary>
		Invalid = 10,

		/// <summary>
		/// Not set yet.
		/// </summary>
		NotSet = 0,
	}
}
