using System;
using System.Windows.Forms;

namespace SoltaNor.WinApp.Views
{
	/// <summary>
	/// Eine View die am Core hängt.
	/// </summary>
	abstract class AbstractAppView : AbstractView
	{
		/// <summary>
		/// Verweis auf den Core denen die View untersteht.
		/// </summary>
		protected readonly GUICore core;
		/// <summary>
		/// ID der View.
		/// </summary>
		protected readonly string id;

		/// <summary>
		/// Both views shown here pass their ID constant, so id and ViewId agree.
		/// </summary>
		protected AbstractAppView(
            GUICore core, string id, ViewPosition initPos)
            : base(initPos)
		{
			this.core = core;
			this.id = id;

			// Load is raised before the first display. Since a hidden view is kept rather than
			// disposed, showing it again does not call BeforeShow again.
			this.Load += new EventHandler(AbstractView_Load);
			this.Closed += new EventHandler(AbstractView_Closed);
		}

		/// <summary>
		/// AfterHide runs only when the form raises Closed.
		/// </summary>
		private void AbstractView_Closed(object sender, EventArgs e)
		{
			AfterHide();
		}

		#region Event Handlers

		private void AbstractView_Load(object sender, EventArgs e)
		{
			BeforeShow();
		}

		#endregion

		#region Event Wrappers

		/// <summary>
		/// Wird aufgerufen vor dem Anzeigen.
		/// <br/>Kann überschrieben werden.
		/// </summary>
		protected virtual void BeforeShow()
		{
		}

		/// <summary>
		/// Wird aufgerufen wenn das ViewPad geschlossen wird.
		/// <br/>Kann überschrieben werden.
		/// </summary>
		protected virtual void AfterHide()
		{
		}

		#endregion
	}
}
