// Replaces XtremeDockingPane.Pane of the docking pane ActiveX control. Working replacement: a pane
// of AxDockingPane, with its title, closed flag, size and the control it holds.
using System;
using System.Windows.Forms;
using AxXtremeDockingPane;

namespace XtremeDockingPane
{
    public class Pane
    {
        private readonly AxDockingPane _owner;
        private string _title;
        private bool _closed;

        internal Pane(AxDockingPane owner, int id, int width, int height)
        {
            _owner = owner;
            Id = id;
            Width = width;
            Height = height;
        }

        public int Id { get; }

        /// <summary>
        /// The caption's text.
        /// </summary>
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                Frame.Invalidate();
            }
        }

        /// <summary>
        /// Kept only: captions show no icon (see DockingPaneIcons).
        /// </summary>
        public int IconId { get; set; }

        /// <summary>
        /// A closed pane is hidden and its neighbours take its room.
        /// </summary>
        public bool Closed
        {
            get { return _closed; }
            set
            {
                _closed = value;
                _owner.RecalcLayout();
            }
        }

        /// <summary>
        /// The window handle of the control the pane holds; setting it puts that control in the
        /// pane.
        /// </summary>
        public int Handle
        {
            set { Frame.Controls.Add(Control.FromHandle(new IntPtr(value))); }
        }

        /// <summary>
        /// The size asked for. Panes side by side share the width in proportion to their widths,
        /// panes one above the other share the height in proportion to their heights.
        /// </summary>
        internal int Width;
        internal int Height;

        /// <summary>
        /// The control that shows the caption and holds the pane's control.
        /// </summary>
        internal Control Frame;
    }
}
