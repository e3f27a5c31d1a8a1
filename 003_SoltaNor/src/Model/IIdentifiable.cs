using System;
using SoltaNor.Persistence;

namespace SoltaNor.Model
{
	/// <summary>
	/// Describes a unique identifiable IStorable.
	/// </summary>
	public interface IIdentifiable
	{
		/// <summary>
		/// The id.
		/// </summary>
		int Id { get; set; }

		/// <summary>
		/// Occurs when Id changed.
		/// </summary>
		event EventHandler IdChanged;

		/// <summary>
		/// The decorative name.
		/// </summary>
		string Name { get; set; }

		/// <summary>
		/// Occurs when Name changed.
		/// </summary>
		event EventHandler NameChanged;

		/// <summary>
		/// The decorative description.
		/// </summary>
		string Description { get; set; }

		/// <summary>
		/// Occurs when Description changed.
		/// </summary>
		event EventHandler DescriptionChanged;
	}
}
