using System.Windows.Forms;

namespace Librarian
{
    /// <summary>
    /// While enabled, keyboard and mouse-button input to the application's windows is swallowed,
    /// so that no command starts while a background task or an external program runs.
    /// </summary>
    public static class AppMessageFilter
    {
        private static readonly InputFilter _filter = new InputFilter();
        private static bool _enabled;

        public static bool Enabled
        {
            set
            {
                if (value == _enabled)
                    return;
                _enabled = value;
                if (value)
                    Application.AddMessageFilter(_filter);
                else
                    Application.RemoveMessageFilter(_filter);
            }
        }

        private class InputFilter : IMessageFilter
        {
            private const int WM_NCLBUTTONDOWN = 0x00A1;
            private const int WM_NCMBUTTONDBLCLK = 0x00A9;
            private const int WM_KEYFIRST = 0x0100;
            private const int WM_KEYLAST = 0x0109;
            private const int WM_LBUTTONDOWN = 0x0201;
            private const int WM_MOUSELAST = 0x020E;

            /// <summary>
            /// Keys, and mouse buttons and wheel in or on the edge of a window; moving the mouse
            /// still goes through. A modal dialog keeps its input: on Windows a message box runs
            /// a loop of its own that no filter sees, while under Mono its input comes through here.
            /// </summary>
            public bool PreFilterMessage(ref Message m)
            {
                bool input = (m.Msg >= WM_KEYFIRST && m.Msg <= WM_KEYLAST)
                    || (m.Msg >= WM_LBUTTONDOWN && m.Msg <= WM_MOUSELAST)
                    || (m.Msg >= WM_NCLBUTTONDOWN && m.Msg <= WM_NCMBUTTONDBLCLK);
                Control target = input ? Control.FromHandle(m.HWnd) : null;
                Form form = target == null ? null : target.FindForm();
                return input && (form == null || !form.Modal);
            }
        }
    }
}
