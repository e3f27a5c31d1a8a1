using System.Collections.Generic;

namespace SoltaNor.Persistence {
	/// <summary>
	/// A property store that is read and written through the same object.
	/// </summary>
	public interface IPropertyStorage : IPropertyReader, IPropertyWriter {
	}
}
