/*
 * A tab control that lets the user drag a tab header to reorder pages, rename the selected tab in
 * a small overlay, and paint headers itself. A left press arms a drag box, and leaving that box
 * starts a drag of the page under the press point. While the drag hovers over another header,
 * OnDragOver first calls the mdiParent form's SwapWorkSpace with both indices and then swaps the
 * two pages. EditTabText opens a borderless topmost form holding a TextBox. Losing focus, Enter or
 * Escape then commits the text to the selected tab and closes that form.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace zenlezo
{
    /// <summary>
    /// Custom tab control to handle dragging and drop rearrange tab pages
    /// </summary>
    public class TabControlEx : TabControl
    {
        /// <summary>
        /// Receives SwapWorkSpace(source, target) before every page swap, so its order must follow
        /// TabPages; it is set only in the constructor.
        /// </summary>
        private mdiParent mdiParentForm = null;
        /// <summary>
        /// Rectangle.Empty means no drag is armed; otherwise it is a SystemInformation.DragSize box
        /// centred on the press, and small moves inside it never start a drag.
        /// </summary>
        private Rectangle dragBoxFromMouseDown = Rectangle.Empty;
        /// <summary>
        /// Rename overlay state, replaced on each EditTabText call; parentForm only supplies the
        /// overlay's vertical position.
        /// </summary>
        private Form parentForm = null;
        private Form placeHolder = null;
        private TextBox textbox = null;
        /// <summary>
        /// Client coordinates of the arming press, zero when cleared; the dragged tab is looked up
        /// here because the cursor has already left the box when the drag starts.
        /// </summary>
        private int mouseDownPointX = 0;
        private int mouseDownPointY = 0;

        private System.ComponentModel.IContainer components = null;

        public TabControlEx(mdiParent mdiParentForm)
            : base()
        {
            this.InitializeComponent();
            this.mdiParentForm = mdiParentForm;

            // Without AllowDrop the control receives no DragOver events, so reordering could never
            // happen.
            this.AllowDrop = true;
            this.ClearDragTarget();
        }

        #region Events

        /// <summary>
        /// Shows the overlay without blocking and returns at once; the rename happens later, in
        /// PlaceHolder_Deactivate, and applies to whichever tab is selected then.
        /// </summary>
        public void EditTabText(Form parent)
        {
            this.parentForm = parent;
            this.placeHolder = new Form();
            this.placeHolder.SuspendLayout();

            this.textbox = new TextBox();
            this.textbox.MaxLength = 32;
            this.textbox.BackColor = SystemColors.InactiveCaption;
            this.textbox.BorderStyle = BorderStyle.None;
            this.textbox.TextAlign = HorizontalAlignment.Center;
            this.textbox.KeyPress += new KeyPressEventHandler(this.Textbox_KeyPress);

            this.placeHolder.ShowInTaskbar = false;
            this.placeHolder.AutoScaleMode = AutoScaleMode.Font;
            this.placeHolder.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.placeHolder.Controls.Add(this.textbox);
            this.placeHolder.FormBorderStyle = FormBorderStyle.None;
            this.placeHolder.TopMost = true;
            // Positioning waits until Load, which Show raises, and Deactivate commits when focus
            // moves elsewhere.
            this.placeHolder.Load += new EventHandler(this.PlaceHolder_Load);
            this.placeHolder.Deactivate += new EventHandler(this.PlaceHolder_Deactivate);
            this.placeHolder.ResumeLayout(false);
            this.placeHolder.PerformLayout();
            this.placeHolder.Show();
        }

        /// <summary>
        /// Keeps the selected tab header's X, width and height, but sets the top 60 pixels above
        /// the screen point of parentForm's (Width, Height). For example, a 800×600 parent whose
        /// client origin is at screen (100,200) maps to (900,800), so the top is 740.
        /// </summary>
        private void PlaceHolder_Load(object sender, EventArgs e)
        {
            Rectangle rect = this.GetTabRect(this.SelectedIndex);
            rect.Location = this.FindForm().PointToScreen(rect.Location);

            Point tabControlLowerRight = new Point(this.parentForm.Width, this.parentForm.Height);
            tabControlLowerRight = this.parentForm.PointToScreen(tabControlLowerRight);
            rect.Y = tabControlLowerRight.Y - 60;

            this.placeHolder.DesktopBounds = rect;

            // Spans the full width and centres the box vertically: with a rect height of 20 and a
            // textbox height of 14, the top is 3.
            this.textbox.Bounds = new Rectangle(0, (rect.Height - this.textbox.Height) / 2, rect.Width, rect.Height);
            // Trimming removes the padding spaces the commit adds, so " Tab " edits as "Tab" and
            // is stored again as " Tab " instead of gaining spaces each time.
            this.textbox.Text = this.SelectedTab.Text.Trim();
        }

        /// <summary>
        /// The handler unsubscribes first so the commit runs once, even though Close and the key
        /// handler can both reach it. Removing a new delegate works because delegates with the same
        /// target and method compare equal.
        /// </summary>
        private void PlaceHolder_Deactivate(object sender, EventArgs e)
        {
            // 確定は一度だけ（Enter/Esc からも呼ばれる）
            this.placeHolder.Deactivate -= new EventHandler(this.PlaceHolder_Deactivate);
            // An empty box, as left by Escape or by clearing the text, keeps the old tab name.
            if (!string.IsNullOrEmpty(this.textbox.Text))
            {
                this.SelectedTab.Text = " " + this.textbox.Text + " ";
            }

            this.placeHolder.Close();
        }

        private void Textbox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Key characters 27 and 13 have the same values as Keys.Escape and Keys.Return, so the
            // cast matches them; any other character is typed normally.
            Keys key = (Keys)e.KeyChar;

            if (key == Keys.Escape)
            {
                // Emptying the text turns the following commit into a cancel.
                this.textbox.Text = string.Empty;
            }

            if (key == Keys.Escape || key == Keys.Return)
            {
                // 非アクティブ化を待たずに確定して閉じる（Mono では非アクティブ化が来ないことがある）
                e.Handled = true;
                this.PlaceHolder_Deactivate(this.placeHolder, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Draw TabItem using custom colors.
        /// </summary>
        private void TabControlEx_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Raised only when owner drawing is enabled. The selected tab is drawn navy with white
            // text shifted 4 pixels down, and the others use the system control colour with black
            // text, centred horizontally.
            SolidBrush backgroundColor, textColor;
            int itemOffset = 0;

            if (this.SelectedIndex == e.Index)
            {
                backgroundColor = new SolidBrush(Color.Navy);
                textColor = new SolidBrush(Color.White);
                itemOffset = 4; // Move selected tab item a little bit downward
            }
            else
            {
                backgroundColor = new SolidBrush(SystemColors.Control);
                textColor = new SolidBrush(Color.Black);
            }

            e.Graphics.FillRectangle(backgroundColor, e.Bounds);

            StringFormat sf = new StringFormat();
            RectangleF r = new RectangleF(
                e.Bounds.X, e.Bounds.Y + itemOffset, e.Bounds.Width, e.Bounds.Height);
            sf.Alignment = StringAlignment.Center;

            e.Graphics.DrawString(this.TabPages[e.Index].Text, this.Font, textColor, r, sf);
        }
        #endregion

        #region Drag and drop

        /// <summary>
        /// Hanlde drag over and allow drop.
        /// </summary>
        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);

            // e.X and e.Y are screen coordinates, while tab rectangles are in client coordinates.
            Point pt = this.PointToClient(new Point(e.X, e.Y));
            TabPage target = this.GetTabPageByTab(pt);

            // Only a TabPage payload over a tab header is accepted; anywhere else the drop effect
            // is None.
            if (target != null && e.Data.GetDataPresent(typeof(TabPage)))
            {
                e.Effect = DragDropEffects.Move;
                TabPage source = (TabPage)e.Data.GetData(typeof(TabPage));

                int sourceIndex = this.FindIndex(source);
                int targetIndex = this.FindIndex(target);

                // Swapping happens live while hovering, not on drop. Once the dragged page
                // occupies the header under the cursor, later DragOver events find equal indices
                // and change nothing.
                if (sourceIndex != targetIndex)
                {
                    this.mdiParentForm.SwapWorkSpace(sourceIndex, targetIndex); // Swap work space views accordingly; (save the previous content and load in the appropriate content after swap)

                    this.SuspendLayout();
                    // 入替は取り外して挿入し直す（Mono ではインデクサへの代入でページが消える）
                    TabPage low = this.TabPages[Math.Min(sourceIndex, targetIndex)];
                    TabPage high = this.TabPages[Math.Max(sourceIndex, targetIndex)];
                    // Removing the higher index first keeps the lower index valid. For pages
                    // [X,A,B,C,D] with indices 1 and 3, the steps give [X,A,B,D], then [X,B,D],
                    // then [X,C,B,D], then [X,C,B,A,D], and B stays in place.
                    this.TabPages.Remove(high);
                    this.TabPages.Remove(low);
                    this.TabPages.Insert(Math.Min(sourceIndex, targetIndex), high);
                    this.TabPages.Insert(Math.Max(sourceIndex, targetIndex), low);
                    // Removing pages shifts the selection, so the dragged page is reselected.
                    this.SelectedTab = source;
                    this.ResumeLayout();
                }
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Hanlde drag test movement and if it is valid, start dragging and drop.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (this.dragBoxFromMouseDown != Rectangle.Empty)
            {
                // Nothing happens unless a left press armed the box and the cursor has now left
                // it.
                if (!this.dragBoxFromMouseDown.Contains(e.X, e.Y)) // Only start after cursor is valid (outside of the target area)
                {
                    if(this.TabCount <= 1) //don't move a sole remaining tab
                    {
                        return;
                    }
                    Point pt = new Point(this.mouseDownPointX, this.mouseDownPointY);
                    TabPage page = this.GetTabPageByTab(pt);

                    if (page != null)
                    {
                        // DoDragDrop runs its own loop until the drop ends; OnDragOver is invoked
                        // during it.
                        this.DoDragDrop(page, DragDropEffects.All);
                    }
                }
            }
        }

        /// <summary>
        /// Refresh cursor state to normal.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Releasing the button disarms, so a later move without a press starts no drag.
            this.ClearDragTarget();
        }

        /// <summary>
        /// Refresh cursor state to normal (if mouse leaves, any drag and drop is stopped).
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            this.ClearDragTarget();
        }

        /// <summary>
        /// Reset cursor position and drag box size.
        /// </summary>
        private void ClearDragTarget()
        {
            this.dragBoxFromMouseDown = Rectangle.Empty;
            this.mouseDownPointX = 0;
            this.mouseDownPointY = 0;
        }

        /// <summary>
        /// Save cursor position and calculate drag box size.
        /// </summary>
        private void SetupDragTarget(int x, int y)
        {
            Size dragSize = SystemInformation.DragSize;
            // If DragSize were 4×4, a press at (50,10) gives a box from x 48 to 51, so moving to
            // x=52 leaves it.
            this.dragBoxFromMouseDown = new Rectangle(new Point(x - dragSize.Width / 2, y - dragSize.Height / 2), dragSize);
            this.mouseDownPointX = x;
            this.mouseDownPointY = y;
        }

        /// <summary>
        ///  Clear cursor status and then set up based on where cursor touches.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Clearing comes first, so right presses and the second press of a double click leave
            // the drag disarmed.
            this.ClearDragTarget();

            if (e.Button != MouseButtons.Left || e.Clicks >= 2)
            {
                return;
            }

            this.SetupDragTarget(e.X, e.Y);
        }

        /// <summary>
        /// Find TabPage of the first Tab item that contains the point.
        /// </summary>
        private TabPage GetTabPageByTab(Point pt)
        {
            // Linear scan in client coordinates; it returns the first matching header, or null
            // when the point lies on the page body or empty strip.
            for (int i = 0; i < this.TabPages.Count; i++)
            {
                Rectangle r = this.GetTabRect(i);

                if (r.Contains(pt))
                {
                    return this.TabPages[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Find TabPage index within TabPages
        /// </summary>
        private int FindIndex(TabPage page)
        {
            // Compares by reference and returns -1 for a page that is not in this control.
            for (int i = 0; i < this.TabPages.Count; i++)
            {
                if (this.TabPages[i] == page)
                {
                    return i;
                }
            }

            return -1;
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Components are disposed only on an explicit dispose; the base dispose runs either
            // way.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initialize Component - Handle Drawing delegate
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.DrawItem += new DrawItemEventHandler(this.TabControlEx_DrawItem);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
