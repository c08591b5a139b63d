// Replaces the AttachPane event types of the docking pane ActiveX control (AxXtremeDockingPane).
// Working replacement.
using XtremeDockingPane;

namespace AxXtremeDockingPane
{
    /// <summary>
    /// The pane that wants its control: the handler sets item.Handle to the control's handle.
    /// </summary>
    public class _DDockingPaneEvents_AttachPaneEvent
    {
        public Pane item;
    }

    public delegate void _DDockingPaneEvents_AttachPaneEventHandler(object sender, _DDockingPaneEvents_AttachPaneEvent e);
}
