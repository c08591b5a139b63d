// Replaces AxXtremeDockingPane.AxDockingPane, the docking pane ActiveX control. Working replacement:
// a plain WinForms control (no ActiveX host) that lays out its panes side by side or one above the
// other as CreatePane's directions say, with a caption on each and splitters between them. There
// are no floating or tabbed panes.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using XtremeDockingPane;

namespace AxXtremeDockingPane
{
    public class AxDockingPane : Control, ISupportInitialize
    {
        private const int SplitterWidth = 4;
        private const int MinimumLength = 20;

        /// <summary>
        /// A node of the layout tree: a pane, or a split whose children lie side by side or, when
        /// Vertical, one above the other.
        /// </summary>
        private class Node
        {
            internal Pane Pane;
            internal bool Vertical;
            internal Node Parent;
            internal readonly List<Node> Children = new List<Node>();
            /// <summary>
            /// Pixels along the parent's axis at the last layout.
            /// </summary>
            internal int Length;

            internal bool IsOpen
            {
                get { return Pane != null ? !Pane.Closed : Children.Exists(c => c.IsOpen); }
            }
        }

        /// <summary>
        /// The gap between two open neighbours of a split, which the mouse drags.
        /// </summary>
        private class Splitter
        {
            internal Rectangle Bounds;
            internal Node Split;
            internal Node Before;
            internal Node After;
        }

        /// <summary>
        /// Shows a pane's title in a caption above the control the pane holds.
        /// </summary>
        private class PaneFrame : Panel
        {
            private readonly Pane _pane;

            internal PaneFrame(Pane pane)
            {
                _pane = pane;
                Padding = new Padding(1, Font.Height + 6, 1, 1);
                ResizeRedraw = true;
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                Rectangle caption = new Rectangle(0, 0, Width, Padding.Top);
                e.Graphics.FillRectangle(SystemBrushes.ActiveCaption, caption);
                caption.Inflate(-4, 0);
                TextRenderer.DrawText(e.Graphics, _pane.Title, Font, caption, SystemColors.ActiveCaptionText,
                    TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                ControlPaint.DrawBorder(e.Graphics, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
            }
        }

        private Node _root;
        private readonly List<Node> _leaves = new List<Node>();
        private readonly List<Splitter> _splitters = new List<Splitter>();
        private Splitter _dragging;
        private Point _dragStart;
        private int _beforeLength;
        private int _afterLength;

        public event _DDockingPaneEvents_AttachPaneEventHandler AttachPaneEvent;

        public DockingPaneOptions Options { get; } = new DockingPaneOptions();
        public DockingPaneIcons Icons { get; } = new DockingPaneIcons();
        public VisualTheme VisualTheme { get; set; }

        /// <summary>
        /// The ActiveX control's saved state; there is none, so null is taken and ignored.
        /// </summary>
        public AxHost.State OcxState { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void EnableKeyboardNavigate(DockingPaneKeyboardNavigate mode)
        {
        }

        /// <summary>
        /// Makes a pane and docks it on the given side of the neighbour, or of all the panes when
        /// neighbour is null, then raises AttachPaneEvent for its control.
        /// </summary>
        public Pane CreatePane(int id, int width, int height, DockingDirection direction, Pane neighbour)
        {
            Pane pane = new Pane(this, id, width, height);
            pane.Frame = new PaneFrame(pane);
            Controls.Add(pane.Frame);
            Node node = new Node { Pane = pane };
            _leaves.Add(node);

            bool vertical = direction == DockingDirection.DockTopOf || direction == DockingDirection.DockBottomOf;
            bool before = direction == DockingDirection.DockLeftOf || direction == DockingDirection.DockTopOf;
            Node anchor = neighbour == null ? _root : _leaves.Find(n => n.Pane == neighbour);
            if (anchor == null)
            {
                _root = node;
            }
            else
            {
                // The neighbour (or all the panes) and the new pane share a new split in its place.
                Node split = new Node { Vertical = vertical, Parent = anchor.Parent };
                if (anchor.Parent == null)
                    _root = split;
                else
                    anchor.Parent.Children[anchor.Parent.Children.IndexOf(anchor)] = split;
                split.Children.Add(anchor);
                anchor.Parent = split;
                split.Children.Insert(before ? 0 : 1, node);
                node.Parent = split;
            }

            AttachPaneEvent?.Invoke(this, new _DDockingPaneEvents_AttachPaneEvent { item = pane });
            RecalcLayout();
            return pane;
        }

        /// <summary>
        /// The pane with this id, or null.
        /// </summary>
        public Pane FindPane(int id)
        {
            return _leaves.Find(n => n.Pane.Id == id)?.Pane;
        }

        /// <summary>
        /// A layout holding the panes as they are now.
        /// </summary>
        public DockingPaneLayout CreateLayout()
        {
            DockingPaneLayout layout = new DockingPaneLayout();
            GetLayout(layout);
            return layout;
        }

        /// <summary>
        /// Gives the layout's closed flags and sizes to the panes with the same ids.
        /// </summary>
        public void SetLayout(DockingPaneLayout layout)
        {
            foreach (DockingPaneLayout.PaneState state in layout.Panes)
            {
                Pane pane = FindPane(state.Id);
                if (pane != null)
                {
                    pane.Width = state.Width;
                    pane.Height = state.Height;
                    pane.Closed = state.Closed != 0;
                }
            }
        }

        /// <summary>
        /// Copies each pane's id, closed flag and size into the layout.
        /// </summary>
        public void GetLayout(DockingPaneLayout layout)
        {
            layout.Panes.Clear();
            foreach (Node leaf in _leaves)
            {
                layout.Panes.Add(new DockingPaneLayout.PaneState
                {
                    Id = leaf.Pane.Id,
                    Closed = leaf.Pane.Closed ? 1 : 0,
                    Width = leaf.Pane.Width,
                    Height = leaf.Pane.Height
                });
            }
        }

        /// <summary>
        /// Shows the open panes, hides the closed ones and lays them out again.
        /// </summary>
        public void RecalcLayout()
        {
            foreach (Node leaf in _leaves)
            {
                leaf.Pane.Frame.Visible = !leaf.Pane.Closed;
            }
            PerformLayout();
            Invalidate(true);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            _splitters.Clear();
            if (_root != null && _root.IsOpen)
            {
                LayOut(_root, ClientRectangle);
            }
        }

        /// <summary>
        /// Gives each open child of a split its share of the split's length, in proportion to
        /// the children's sizes, with a splitter between neighbours.
        /// </summary>
        private void LayOut(Node node, Rectangle bounds)
        {
            if (node.Pane != null)
            {
                node.Pane.Frame.Bounds = bounds;
                return;
            }

            List<Node> open = node.Children.FindAll(c => c.IsOpen);
            int start = node.Vertical ? bounds.Top : bounds.Left;
            int available = Math.Max(0, (node.Vertical ? bounds.Height : bounds.Width) - SplitterWidth * (open.Count - 1));
            long total = Math.Max(1, open.Sum(c => (long)Extent(c, node.Vertical)));
            long sum = 0;
            int position = start;
            for (int i = 0; i < open.Count; i++)
            {
                sum += Extent(open[i], node.Vertical);
                int end = start + (int)(available * sum / total) + i * SplitterWidth;
                open[i].Length = end - position;
                LayOut(open[i], node.Vertical
                    ? new Rectangle(bounds.Left, position, bounds.Width, end - position)
                    : new Rectangle(position, bounds.Top, end - position, bounds.Height));
                if (i < open.Count - 1)
                {
                    _splitters.Add(new Splitter
                    {
                        Bounds = node.Vertical
                            ? new Rectangle(bounds.Left, end, bounds.Width, SplitterWidth)
                            : new Rectangle(end, bounds.Top, SplitterWidth, bounds.Height),
                        Split = node,
                        Before = open[i],
                        After = open[i + 1]
                    });
                }
                position = end + SplitterWidth;
            }
        }

        /// <summary>
        /// A node's size across (vertical: height) or along: a pane's own, the sum of a split's
        /// open children in the split's direction, their largest the other way.
        /// </summary>
        private static int Extent(Node node, bool vertical)
        {
            if (node.Pane != null)
                return vertical ? node.Pane.Height : node.Pane.Width;
            int result = 0;
            foreach (Node child in node.Children.FindAll(c => c.IsOpen))
            {
                int extent = Extent(child, vertical);
                result = node.Vertical == vertical ? result + extent : Math.Max(result, extent);
            }
            return result;
        }

        /// <summary>
        /// Sets a node's size: a pane's own, a split's open children scaled in the split's
        /// direction, all its children the other way.
        /// </summary>
        private static void SetExtent(Node node, bool vertical, int value)
        {
            if (node.Pane != null)
            {
                if (vertical)
                    node.Pane.Height = value;
                else
                    node.Pane.Width = value;
                return;
            }
            int total = Math.Max(1, Extent(node, vertical));
            foreach (Node child in node.Children)
            {
                if (node.Vertical != vertical)
                    SetExtent(child, vertical, value);
                else if (child.IsOpen)
                    SetExtent(child, vertical, (int)((long)Extent(child, vertical) * value / total));
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            _dragging = _splitters.Find(s => s.Bounds.Contains(e.Location));
            if (_dragging != null)
            {
                // The sizes become the pixels shown, so that the drag moves the splitter by
                // exactly the mouse's movement.
                foreach (Node child in _dragging.Split.Children.FindAll(c => c.IsOpen))
                {
                    SetExtent(child, _dragging.Split.Vertical, child.Length);
                }
                _dragStart = e.Location;
                _beforeLength = _dragging.Before.Length;
                _afterLength = _dragging.After.Length;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_dragging == null)
            {
                Splitter over = _splitters.Find(s => s.Bounds.Contains(e.Location));
                Cursor = over == null ? Cursors.Default : over.Split.Vertical ? Cursors.HSplit : Cursors.VSplit;
                return;
            }
            bool vertical = _dragging.Split.Vertical;
            int delta = vertical ? e.Y - _dragStart.Y : e.X - _dragStart.X;
            delta = Math.Max(MinimumLength - _beforeLength, Math.Min(delta, _afterLength - MinimumLength));
            SetExtent(_dragging.Before, vertical, _beforeLength + delta);
            SetExtent(_dragging.After, vertical, _afterLength - delta);
            PerformLayout();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            _dragging = null;
        }
    }
}
