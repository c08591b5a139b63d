// Replaces XtremeDockingPane.DockingPaneLayout of the docking pane ActiveX control. Working
// replacement: it carries each pane's closed flag and size between AxDockingPane and a PropExchange.
using System.Collections.Generic;

namespace XtremeDockingPane
{
    public class DockingPaneLayout
    {
        internal class PaneState
        {
            internal int Id;
            internal int Closed;
            internal int Width;
            internal int Height;
        }

        /// <summary>
        /// The panes as AxDockingPane.GetLayout copied them.
        /// </summary>
        internal readonly List<PaneState> Panes = new List<PaneState>();

        /// <summary>
        /// Reads (loading) or writes (saving) "Pane{id}.Closed", "Pane{id}.Width" and
        /// "Pane{id}.Height" for each pane. A value not stored keeps the one the layout holds.
        /// </summary>
        public void DoPropExchange(PropExchange propExchange)
        {
            foreach (PaneState pane in Panes)
            {
                string prefix = "Pane" + pane.Id + ".";
                propExchange.ExchangeInt(prefix + "Closed", ref pane.Closed, pane.Closed);
                propExchange.ExchangeInt(prefix + "Width", ref pane.Width, pane.Width);
                propExchange.ExchangeInt(prefix + "Height", ref pane.Height, pane.Height);
            }
        }
    }
}
