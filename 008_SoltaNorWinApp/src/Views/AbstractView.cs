using System;
using WeifenLuo.WinFormsUI.Docking;
using System.Runtime.CompilerServices;

namespace SoltaNor.WinApp.Views
{
	/// <summary>
	/// Diese Basisklasse kann für die Views verwendet werden welche 
	/// in der Anwendung dargestellt werden.
	/// </summary>
	abstract class AbstractView : DockContent
	{
		#region Events

		/// <summary>
		/// Raised on every dock state change the DockPanel reports, including hiding and auto-hide.
		/// </summary>
		public event EventHandler ViewPositionChanged;

		#endregion

		/// <summary>
		/// Noch zu implmentierende Eigenschaft, welche die ID der View liefert.
		/// <br/>Muss von der abgeleiteten Klasse implementiert werden. Der Rückgabewert sollte im Laufe des ganzen Programmes nicht geändert werden.
		/// </summary>
		public abstract string ViewId { get; }

		/// <summary>
		/// HideOnClose keeps the instance alive when the user closes it, so the same view and its
		/// ViewId can be shown again. ShowHint only decides where the view first appears.
		/// </summary>
		protected AbstractView(ViewPosition initPos)
		{
			HideOnClose = true;
			ShowHint = ConvertViewState(initPos);
			DockStateChanged += new EventHandler(DockContent_DockStateChanged);
		}

		private void DockContent_DockStateChanged(object sender, EventArgs e)
		{
			OnViewPositionChanged();
		}

		/// <summary>
		/// Overrides must call the base so that ViewPositionChanged subscribers still fire.
		/// </summary>
		protected virtual void OnViewPositionChanged()
		{
			if (ViewPositionChanged != null)
				ViewPositionChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Liefert die ViewPosition. Beim Setzen wird die View zum DockPanel geholt.
		/// </summary>
		public ViewPosition ViewPosition
		{
			get
			{
				return ConvertViewState(DockState);
			}
			set
			{
				DockState = ConvertViewState(value);
			}
		}

		/// <summary>
		/// Both overloads must stay mirror images, so that reading ViewPosition after setting it
		/// returns the same value. Anything not listed maps to Unknown.
		/// </summary>
		static DockState ConvertViewState(ViewPosition vp)
		{
			switch (vp)
			{
				case ViewPosition.Document:
					return DockState.Document;
				case ViewPosition.Top:
					return DockState.DockTop;
				case ViewPosition.TopAutoHide:
					return DockState.DockTopAutoHide;
				case ViewPosition.Right:
					return DockState.DockRight;
				case ViewPosition.RightAutoHide:
					return DockState.DockRightAutoHide;
				case ViewPosition.Bottom:
					return DockState.DockBottom;
				case ViewPosition.BottomAutoHide:
					return DockState.DockBottomAutoHide;
				case ViewPosition.Left:
					return DockState.DockLeft;
				case ViewPosition.LeftAutoHide:
					return DockState.DockLeftAutoHide;
				case ViewPosition.Floating:
					return DockState.Float;
				case ViewPosition.Hidden:
					return DockState.Hidden;
				default:
					return DockState.Unknown;
			}
		}

		static ViewPosition ConvertViewState(DockState ds)
		{
			switch (ds)
			{
				case DockState.DockBottom:
					return ViewPosition.Bottom;
				case DockState.DockBottomAutoHide:
					return ViewPosition.BottomAutoHide;
				case DockState.DockLeft:
					return ViewPosition.Left;
				case DockState.DockLeftAutoHide:
					return ViewPosition.LeftAutoHide;
				case DockState.DockRight:
					return ViewPosition.Right;
				case DockState.DockRightAutoHide:
					return ViewPosition.RightAutoHide;
				case DockState.DockTop:
					return ViewPosition.Top;
				case DockState.DockTopAutoHide:
					return ViewPosition.TopAutoHide;
				case DockState.Document:
					return ViewPosition.Document;
				case DockState.Float:
					return ViewPosition.Floating;
				case DockState.Hidden:
					return ViewPosition.Hidden;
				default:
					return ViewPosition.Unknown;
			}
		}
	}
}
