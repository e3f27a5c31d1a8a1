using System;
using SoltaNor.WinApp.Views;
using System.Windows.Forms;

namespace SoltaNor.WinApp
{
	/// <summary>
	/// Beschreibt eine View.
	/// </summary>
	class ViewDescriptor
	{
		#region Attribute

		private readonly AbstractView view;
		private readonly string caption;
		private readonly Keys shortcut;
		private readonly int sortIndex;
		/// <summary>
		/// Id is read from the view on every access, so it always matches ViewId.
		/// </summary>
		private readonly bool withAutoUI;

		#endregion

		#region Konstruktion

		/// <summary>
		/// Erzeugt eine neue Instanz.
		/// </summary>
		/// <param name="view"></param>
		/// <param name="caption"></param>
		/// <param name="shortcut"></param>
		/// <param name="sortIndex"></param>
		public ViewDescriptor(AbstractView view, string caption,
			Keys shortcut, int sortIndex)
		{
			// Only the view is checked; caption may be null.
			if (view == null)
				throw new ArgumentNullException("view");

			this.view = view;
			this.caption = caption;
			this.shortcut = shortcut;
			this.sortIndex = sortIndex;

			// Only descriptors built with caption, shortcut and sort index ask for a menu entry or
			// button.
			this.withAutoUI = true;
		}

		/// <summary>
		/// Erzeugt eine neue Instanz ohne automatische Anbindung an GUI.
		/// </summary>
		/// <param name="view"></param>
		public ViewDescriptor(AbstractView view)
		{
			if (view == null)
				throw new ArgumentNullException("view");

			this.view = view;
			this.caption = null;
			this.shortcut = Keys.None;
			this.sortIndex = 0;
			this.withAutoUI = false;
		}

		#endregion

		#region Eigenschaften

		/// <summary>
		/// Die zugehörige View.
		/// </summary>
		public AbstractView View
		{
			get { return view; }
		}

		/// <summary>
		/// ID der View.
		/// </summary>
		public string Id
		{
			get { return view.ViewId; }
		}

		/// <summary>
		/// Anzeige im Button % Menu.
		/// </summary>
		public string Caption
		{
			get { return caption; }
		}

		/// <summary>
		/// Schnelltaste / Shortcut.
		/// </summary>
		public Keys Shortcut
		{
			get { return shortcut; }
		}

		/// <summary>
		/// Sortierung der Anzeigeelemente % Buttons.
		/// </summary>
		public int SortIndex
		{
			get { return sortIndex; }
		}

		/// <summary>
		/// Gibt an ob die Anwendung dafuer sorgen soll das ein
		/// Menuepunkt und / oder Button erstellt werden soll.
		/// </summary>
		public bool WithAutoUI
		{
			get { return withAutoUI; }
		}

		#endregion
	}
}
