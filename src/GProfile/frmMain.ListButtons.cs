/*
 * Handles the Edit, Add and Right buttons under frmMain's list pages, removal of cell-ID rows,
 * write-back of an edited condition, and sending a command to the G-Profile service over loopback
 * TCP. Edit and Add choose a branch by the name of the current subpage or page. Edit copies the
 * first selected row of a Movable list, with its position, into an edit field (addnumberEditID,
 * condID, launchEditID, closeEditID). Add sets that field to null or -1. Each branch then loads
 * the editor page and sets PageAfterFade and SubPageAfterFade before calling DoFadeOut, which is
 * always the last step.
 */
namespace GProfile
{
    using ACtrls;
    using static AProfile;
    using System;
    using System.Drawing;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Windows.Forms;

    public partial class frmMain : Form
    {
        /// <summary>
        /// Opens the editor for the first selected row of the current list; the break stops at that
        /// row, so other selected rows are ignored. index counts every row before it, so with the
        /// third row selected the stored Index is 2. If no row is selected, no page change happens.
        /// </summary>
        private void btnEdit_MouseUp(object sender, MouseEventArgs e, bool Movable)
        {
            // This test stands alone, and the else-if chain after it is evaluated whatever its
            // outcome.
            if (this.frmM.CurrentSubpage.Name == "sCallFilter")
            {
                // Cleared before the search so it stays null when no row is selected.
                this.addnumberEditID = null;
                int index = 0;
                foreach (AContactItem item in this.sCallFilter.Movable)
                {
                    if (item.Selected)
                    {
                        if (this.txtAddNumber != null)
                        {
                            this.txtAddNumber.Text = item.Number;
                        }
                        // The copy keeps number, first line and position, so the edited entry can
                        // be found again by its index in the list.
                        this.addnumberEditID = new AProfile.EContact();
                        this.addnumberEditID.Number = item.Number;
                        this.addnumberEditID.Name = item.FirstLine;
                        this.addnumberEditID.Index = index;
                        // The editor is loaded before the fade starts, and the target page and
                        // subpage are set before DoFadeOut; every branch below keeps this order.
                        this.LoadAddNumber();
                        this.SubPageAfterFade = 0;
                        this.PageAfterFade = this.frmM.PageID("pAddNumber");
                        this.DoFadeOut(AFadeDirection.TopToBottom);
                        break;
                    }
                    index++;
                }
            }
            if (this.frmM.CurrentSubpage.Name == "sConditions")
            {
                int index = 0;
                // condID is -1 unless a selected row with one of the four known condition types is
                // found.
                this.condID = -1;
                foreach (AConditionItem item in this.sConditions.Movable)
                {
                    if (item.Selected)
                    {
                        this.condID = index;
                        // MustBeMet is copied into its own field as well as being carried by
                        // condAddEdit.
                        this.condMBM = item.Condition.MustBeMet;
                        this.condAddEdit = item.Condition;
                        if (item.Condition is AConditions.CTime)
                        {
                            // Each editor below has its Loaded and Positioned flags cleared first,
                            // then its Load method runs, then the fade starts.
                            this.sCondTime.Positioned = false;
                            this.sCondTime.Loaded = false;
                            this.LoadCondTime();
                            this.PageAfterFade = this.frmM.PageID("pCondTime");
                            this.SubPageAfterFade = 0;
                            this.DoFadeOut(AFadeDirection.TopToBottom);
                        }
                        else if (item.Condition is AConditions.CAppt)
                        {
                            // The appointment editor has several subpages; every one is reset, and
                            // loading starts from subpage 0 to match SubPageAfterFade.
                            foreach (ASubPage page in this.pCondAppt.SubPages)
                            {
                                page.Loaded = false;
                                page.Positioned = false;
                            }
                            this.LoadCondAppt(0);
                            this.PageAfterFade = this.frmM.PageID("pCondAppt");
                            this.SubPageAfterFade = 0;
                            this.DoFadeOut(AFadeDirection.TopToBottom);
                        }
                        else if (item.Condition is AConditions.CCellID)
                        {
                            this.sCondCell.Positioned = false;
                            this.sCondCell.Loaded = false;
                            // When LoadCondCell returns false, a localized message is shown and no
                            // fade starts, so the current page stays.
                            if (!this.LoadCondCell())
                            {
                                MessageBox.Show(Variables.Languages[86], "G-Profile");
                            }
                            else
                            {
                                this.PageAfterFade = this.frmM.PageID("pCondCell");
                                this.SubPageAfterFade = 0;
                                this.DoFadeOut(AFadeDirection.TopToBottom);
                            }
                        }
                        else if (item.Condition is AConditions.CProgram)
                        {
                            this.sCondProgram.Loaded = false;
                            this.sCondProgram.Positioned = false;
                            this.LoadCondProgram();
                            this.PageAfterFade = this.frmM.PageID("pCondProgram");
                            this.SubPageAfterFade = 0;
                            this.DoFadeOut(AFadeDirection.TopToBottom);
                        }
                        else
                        {
                            // Any other condition subclass gets no editor, and condID goes back to
                            // -1.
                            this.condID = -1;
                        }
                        break;
                    }
                    index++;
                }
            }
            else if (this.frmM.CurrentSubpage.Name == "sProgram")
            {
                int index = 0;
                // For program rows, the item's Path is stored as the edit record's Name, and
                // Arguments is copied beside it.
                foreach (ALaunchItem item in this.sProgram.Movable)
                {
                    if (item.Selected)
                    {
                        this.launchEditID = new AProfile.EProgram();
                        this.launchEditID.Arguments = item.Arguments;
                        this.launchEditID.Name = item.Path;
                        this.launchEditID.Index = index;
                        this.sLaunchWindow.Positioned = false;
                        this.sLaunchWindow.Loaded = false;
                        this.LoadLaunchWindow();
                        this.SubPageAfterFade = 0;
                        this.PageAfterFade = this.frmM.PageID("pLaunchWindow");
                        this.DoFadeOut(AFadeDirection.TopToBottom);
                        break;
                    }
                    index++;
                }
            }
            else if (this.frmM.CurrentSubpage.Name == "sClose")
            {
                int index = 0;
                foreach (ACloseItem item in this.sClose.Movable)
                {
                    if (item.Selected)
                    {
                        this.closeEditID = new AProfile.EClose();
                        this.closeEditID.IsWindowName = item.IsWindowName;
                        this.closeEditID.Name = item.FirstLine;
                        this.closeEditID.Index = index;
                        this.sCloseWindow.Positioned = false;
                        this.sCloseWindow.Loaded = false;
                        this.LoadCloseWindow();
                        this.SubPageAfterFade = 0;
                        this.PageAfterFade = this.frmM.PageID("pCloseWindow");
                        this.DoFadeOut(AFadeDirection.TopToBottom);
                        break;
                    }
                    index++;
                }
            }
            else if (this.frmM.CurrentPage.Name == "pCondProgram")
            {
                int index = 0;
                foreach (ACloseItem item in this.sCondProgram.Movable)
                {
                    if (item.Selected)
                    {
                        this.closeEditID = new AProfile.EClose();
                        this.closeEditID.IsWindowName = item.IsWindowName;
                        this.closeEditID.Name = item.FirstLine;
                        this.closeEditID.Index = index;
                        this.closeEditID.MustBeForeground = item.MustBeForeground;
                        this.sCondProgramWindow.Loaded = false;
                        this.sCondProgramWindow.Positioned = false;
                        this.LoadCondProgramWindow();
                        this.SubPageAfterFade = 0;
                        this.PageAfterFade = this.frmM.PageID("pCondProgramWindow");
                        this.DoFadeOut(AFadeDirection.TopToBottom);
                        break;
                    }
                    index++;
                }
            }
        }

        /// <summary>
        /// Uses the same dispatch as Edit, but each edit field is set to null or -1 first, so the
        /// editor opens for a new entry.
        /// </summary>
        private void btnAdd_MouseUp(object sender, MouseEventArgs e, bool Movable)
        {
            if (this.frmM.CurrentSubpage.Name == "sCallFilter")
            {
                this.addnumberEditID = null;
                if (this.txtAddNumber != null)
                {
                    this.txtAddNumber.Text = "";
                }
                this.LoadAddNumber();
                this.SubPageAfterFade = 0;
                this.PageAfterFade = this.frmM.PageID("pAddNumber");
                this.DoFadeOut(AFadeDirection.TopToBottom);
            }
            // A condID of -1 makes a later SetCondition call match no row.
            if (this.frmM.CurrentSubpage.Name == "sConditions")
            {
                this.condID = -1;
                this.LoadAddCondition();
                this.SubPageAfterFade = 0;
                this.PageAfterFade = this.frmM.PageID("pAddCondition");
                this.DoFadeOut(AFadeDirection.TopToBottom);
            }
            else if (this.frmM.CurrentSubpage.Name == "sClose")
            {
                this.closeEditID = null;
                this.sCloseWindow.Positioned = false;
                this.sCloseWindow.Loaded = false;
                this.LoadCloseWindow();
                this.SubPageAfterFade = 0;
                this.PageAfterFade = this.frmM.PageID("pCloseWindow");
                this.DoFadeOut(AFadeDirection.TopToBottom);
            }
            else if (this.frmM.CurrentSubpage.Name == "sProgram")
            {
                this.launchEditID = null;
                this.sLaunchWindow.Positioned = false;
                this.sLaunchWindow.Loaded = false;
                this.LoadLaunchWindow();
                this.SubPageAfterFade = 0;
                this.PageAfterFade = this.frmM.PageID("pLaunchWindow");
                this.DoFadeOut(AFadeDirection.TopToBottom);
            }
            else if (this.frmM.CurrentPage.Name == "pCondProgram")
            {
                this.closeEditID = null;
                this.sCondProgramWindow.Loaded = false;
                this.sCondProgramWindow.Positioned = false;
                this.LoadCondProgramWindow();
                this.SubPageAfterFade = 0;
                this.PageAfterFade = this.frmM.PageID("pCondProgramWindow");
                this.DoFadeOut(AFadeDirection.TopToBottom);
            }
            else if (this.frmM.CurrentPage.Name == "pCondCell")
            {
                // On the cell page, Add appends the trimmed text of txtCurCell as a new row. It
                // does nothing when the trimmed text is empty, and returns early when a row with
                // the same trimmed first line already exists.
                if (this.txtCurCell.Text.Trim().Length > 0)
                {
                    foreach (AControl control in this.sCondCell.Movable)
                    {
                        if (control is ACellIDItem)
                        {
                            ACellIDItem item = (ACellIDItem) control;
                            if (item.FirstLine.Trim() == this.txtCurCell.Text.Trim())
                            {
                                // A duplicate returns before Invalidate, so nothing is repainted.
                                return;
                            }
                        }
                    }
                    ACellIDItem newItem = new ACellIDItem();
                    newItem.Owner = this;
                    // Coordinates are divided by AScale.Ratio and rows are 30 units tall. The new
                    // row sits at Count-1 rows below the top, so with 3 controls in Movable before
                    // the add it lands 60 units down.
                    newItem.Rectangle = new Rectangle(this.sCondCell.MovableRect.Left / AScale.Ratio, (this.sCondCell.MovableRect.Top / AScale.Ratio) + ((this.sCondCell.Movable.Count - 1) * 30), this.sCondCell.MovableRect.Width / AScale.Ratio, 30);
                    newItem.FirstLine = this.txtCurCell.Text.Trim();
                    // Wiring MouseUp lets a later click on the row's right edge remove it.
                    newItem.MouseUp += new ACtrls.AControl.MouseUpHandler(this.ACellIDItem_MouseUp);
                    this.sCondCell.Movable.Add(newItem);
                }
                this.Invalidate(this.sCondCell.MovableRect);
            }
        }

        /// <summary>
        /// Removes a cell row only when the click falls in the rightmost AScale.Scale(50) pixels of
        /// its rectangle. For example, with Right at 240 and a scaled width of 50, X from 190 to
        /// 240 removes the row. Any other click returns without repainting.
        /// </summary>
        private void ACellIDItem_MouseUp(object sender, MouseEventArgs e, bool Movable)
        {
            if ((e.X <= ((ACellIDItem) sender).Rectangle.Right) && (e.X >= (((ACellIDItem) sender).Rectangle.Right - AScale.Scale(50))))
            {
                this.sCondCell.Movable.Remove(sender);
            }
            else
            {
                return;
            }
            // The remaining rows are restacked at 0, 30, 60 units and so on. Only ACellIDItem
            // controls advance row, so other controls in Movable leave no gaps.
            int row = 0;
            foreach (AControl control in this.sCondCell.Movable)
            {
                if (control is ACellIDItem)
                {
                    control.Rectangle = new Rectangle(this.sCondCell.MovableRect.Left / AScale.Ratio, (this.sCondCell.MovableRect.Top / AScale.Ratio) + (row * 30), this.sCondCell.MovableRect.Width / AScale.Ratio, 30);
                    row++;
                }
            }
            // The shared static AForm.MouseMoveTop is reset to 0 after the list shrinks, before
            // the list area is repainted.
            AForm.MouseMoveTop = 0;
            this.Invalidate(this.sCondCell.MovableRect);
        }

        /// <summary>
        /// Moves to the next subpage of a paged editor and wraps at the end. With 3 subpages and
        /// CurSPage 2, the next index is 3, which is not below Count, so it becomes 0. The fade
        /// covers the full scaled width and the height less 40 units.
        /// </summary>
        private void btnRight_MouseUp(object sender, MouseEventArgs e, bool Movable)
        {
            if (this.frmM.CurrentPage.Name == "pAddEdit")
            {
                this.PageAfterFade = this.frmM.CurPage;
                this.SubPageAfterFade = this.pAddEdit.CurSPage + 1;
                if (this.SubPageAfterFade >= this.pAddEdit.SubPages.Count)
                {
                    this.SubPageAfterFade = 0;
                }
                this.LoadAddEdit(this.SubPageAfterFade);
                this.DoFadeOut(AFadeDirection.RightToLeft, new Rectangle(0, 0, AScale.Scale(AScale.FullWidth()), AScale.Scale(AScale.FullHeight() - 40)));
            }
            else if (this.frmM.CurrentPage.Name == "pCondAppt")
            {
                this.PageAfterFade = this.frmM.CurPage;
                this.SubPageAfterFade = this.pCondAppt.CurSPage + 1;
                if (this.SubPageAfterFade >= this.pCondAppt.SubPages.Count)
                {
                    this.SubPageAfterFade = 0;
                }
                this.LoadCondAppt(this.SubPageAfterFade);
                this.DoFadeOut(AFadeDirection.RightToLeft, new Rectangle(0, 0, AScale.Scale(AScale.FullWidth()), AScale.Scale(AScale.FullHeight() - 40)));
            }
            else if (this.frmM.CurrentPage.Name == "pOptions")
            {
                this.PageAfterFade = this.frmM.CurPage;
                this.SubPageAfterFade = this.pOptions.CurSPage + 1;
                if (this.SubPageAfterFade >= this.pOptions.SubPages.Count)
                {
                    this.SubPageAfterFade = 0;
                }
                // Unlike the other two branches, pOptions calls no load method before fading to
                // the next subpage.
                this.DoFadeOut(AFadeDirection.RightToLeft, new Rectangle(0, 0, AScale.Scale(AScale.FullWidth()), AScale.Scale(AScale.FullHeight() - 40)));
            }
        }

        /// <summary>
        /// Replaces the condition on the row at position condID and stops there. If condID is -1 or
        /// past the last row, no row changes.
        /// </summary>
        private void SetCondition(AConditions c)
        {
            int index = 0;
            foreach (AConditionItem item in this.sConditions.Movable)
            {
                if (index == this.condID)
                {
                    item.Condition = c;
                    return;
                }
                index++;
            }
        }

        private void SendSvc(string Cmd, int Port, bool ThrowError)
        {
            bool sent = false;
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                socket.Connect(new IPEndPoint(IPAddress.Loopback, Port));
                // A newline is appended to end the command, so a 4-character ASCII command goes
                // out as 5 bytes.
                byte[] bytes = Encoding.UTF8.GetBytes(Cmd + "\n");
                socket.Send(bytes, bytes.Length, SocketFlags.None);
                // sent is set only after Send returns, so a connect failure and a send failure
                // are treated alike.
                sent = true;
            }
            catch
            {
                sent = false;
            }
            // The socket is closed after the try and catch, whether or not the send succeeded.
            socket.Close();
            if (!sent && ThrowError)
            {
                MessageBox.Show("Can't reach G-Profile service!", "G-Profile");
            }
        }
    }
}
