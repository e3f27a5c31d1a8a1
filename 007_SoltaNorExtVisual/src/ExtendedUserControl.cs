/*
 * Raises its own key-down and key-up events from the key-preview path of a Windows Forms user
 * control, before a child control handles the key. ProcessKeyPreview turns raw key messages into
 * KeyEventArgs for subscribers. A subscriber can mark the key handled to end preview, or suppress
 * the key press so that pending character messages are pulled from the queue through PeekMessage.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace SoltaNor.Ext.Visual {
    public class ExtendedUserControl : UserControl {

        private bool keyPreview = true;

        public event KeyEventHandler ExtPreviewKeyDown;
        public event KeyEventHandler ExtPreviewKeyUp;

        public bool KeyPreview {
            get { return keyPreview; }
            set { keyPreview = value; }
        }

        protected void OnExtPreviewKeyDown(KeyEventArgs e) {
            if (ExtPreviewKeyDown != null)
                ExtPreviewKeyDown(this, e);
        }

        protected void OnExtPreviewKeyUp(KeyEventArgs e) {
            if (ExtPreviewKeyUp != null)
                ExtPreviewKeyUp(this, e);
        }

        /// <summary>
        /// Character messages are skipped because their wParam holds a character, not a key code.
        /// For key messages the key code is combined with the current modifier state, so A pressed
        /// while Ctrl is held becomes Keys.A | Keys.Control.
        /// </summary>
        protected override bool ProcessKeyPreview(ref Message m) {
            const int WM_KEYDOWN       = 0x100;
            const int WM_KEYUP         = 0x101;
            const int WM_CHAR          = 0x102;
            const int WM_SYSKEYDOWN    = 0x104;
            const int WM_SYSKEYUP      = 0x105;
            const int WM_SYSCHAR       = 0x106;
            const int WM_IME_CHAR      = 0x286;

            if ((m.Msg != WM_CHAR) && (m.Msg != WM_SYSCHAR) && (m.Msg != WM_IME_CHAR)) {
                // Going through long before int truncates the pointer value instead of converting
                // it checked, so the cast also works in 64-bit processes.
                KeyEventArgs kea = new KeyEventArgs(((Keys) ((int) (long) m.WParam)) | ModifierKeys);

                if ((m.Msg == WM_KEYDOWN) || (m.Msg == WM_SYSKEYDOWN)) {
                    OnExtPreviewKeyDown(kea);
                }
                else if ((m.Msg == WM_KEYUP) || (m.Msg == WM_SYSKEYUP)) {
                    OnExtPreviewKeyUp(kea);
                }

                // Removes the character messages the key has already generated, so no character
                // reaches the control even when preview continues.
                if (kea.SuppressKeyPress) {
                    RemovePendingMessages(WM_CHAR, WM_CHAR);
                    RemovePendingMessages(WM_SYSCHAR, WM_SYSCHAR);
                    RemovePendingMessages(WM_IME_CHAR, WM_IME_CHAR);
                }
                // Returning true ends preview here; otherwise base handling runs.
                if (kea.Handled)
                    return kea.Handled;
            }

            return base.ProcessKeyPreview(ref m);
        }

        /// <summary>
        /// Loops PeekMessage with remove flag 1 until no message in the range is left for this
        /// window's handle.
        /// </summary>
        private void RemovePendingMessages(int msgMin, int msgMax) {
            if(!IsDisposed) {
                MSG msg = new MSG();
                IntPtr hWnd = Handle;
                try {
                    while (PeekMessage(ref msg, new HandleRef(this, hWnd), msgMin, msgMax, 1)) {
                    }
                }
                catch (TypeLoadException) { }    // Mono has no user32 PeekMessage: nothing is removed there
            }
        }

        /// <summary>
        /// Mirrors the Win32 MSG structure field by field for the PeekMessage interop call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct MSG {
            public IntPtr hwnd;
            public int message;
            public IntPtr wParam;
            public IntPtr lParam;
            public int time;
            public int pt_x;
            public int pt_y;
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern bool PeekMessage([In, Out] ref MSG msg, HandleRef hwnd, int msgMin, int msgMax, int remove);
    }
}
