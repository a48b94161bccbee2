/*
 * Shows a popup menu of "Caption|key" strings as 30-high rows stacked above the bottom bar at the
 * right. MouseDown records the item under the finger so Draw can highlight it. MouseUp clears that
 * and raises ItemClicked with the key of the item under the finger, or hides the menu when the
 * release misses every item. DrawText writes each caption over the rows that Draw filled.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using GapiDrawNet;

namespace ACtrls
{
    /// <summary>
    /// Popup menu over the whole screen: a panel of "Caption|key" items above the popup button
    /// at the bottom right. A tap on an item raises ItemClicked with its key; a tap elsewhere
    /// closes the menu.
    /// </summary>
    public class AMenu : AControl
    {
        public delegate void ItemClickedHandler(object sender, string item);
        public event ItemClickedHandler ItemClicked;

        public ArrayList Items = new ArrayList();

        static Font fnt = new Font("Tahoma", 10, FontStyle.Regular);
        int pressedItem = -1;

        public AMenu()
        {
            MouseDown += new MouseDownHandler(AMenu_MouseDown);
            MouseUp += new MouseUpHandler(AMenu_MouseUp);
        }

        /// <summary>
        /// The item's rectangle in screen pixels: 30 high, the panel 160 wide over the 40 high
        /// button bar.
        /// </summary>
        Rectangle ItemRect(int i)
        {
            // Rows stack upward from 44 above the bottom: with FullHeight 320 and 3 items, top is
            // 320 - 44 - 90 = 186, so item 1 starts at 216, and the rectangle is scaled
            // afterwards.
            int top = AScale.FullHeight() - 44 - Items.Count * 30;
            return new Rectangle(AScale.Scale(AScale.FullWidth() - 164), AScale.Scale(top + i * 30), AScale.Scale(160), AScale.Scale(30));
        }

        int ItemAt(int x, int y)
        {
            for (int i = 0; i < Items.Count; i++)
                if (ItemRect(i).Contains(x + Left, y + Top))
                    return i;
            return -1;
        }

        void AMenu_MouseDown(object sender, MouseEventArgs e, bool Movable)
        {
            pressedItem = ItemAt(e.X, e.Y);
        }

        void AMenu_MouseUp(object sender, MouseEventArgs e, bool Movable)
        {
            int i = ItemAt(e.X, e.Y);
            // The highlight is cleared before the item test, so any release ends it.
            pressedItem = -1;
            if (i < 0)
            {
                Visible = false;
                return;
            }
            string item = (string)Items[i];
            if (ItemClicked != null)
                ItemClicked(this, item.Substring(item.IndexOf('|') + 1));
        }

        public override void Draw(GapiSurface Surface, int MouseMoveTop)
        {
            if (!Visible)
                return;
            for (int i = 0; i < Items.Count; i++)
            {
                Rectangle r = ItemRect(i);
                Surface.FillRect(r, i == pressedItem ? Color.FromArgb(54, 116, 139) : Color.FromArgb(48, 48, 48));
                Surface.FillRect(new Rectangle(r.X, r.Bottom - 1, r.Width, 1), Color.Gray);
            }
        }

        public override void DrawText(Graphics bGraphics, int MouseMoveTop)
        {
            if (!Visible)
                return;
            StringFormat strf = new StringFormat();
            strf.LineAlignment = StringAlignment.Center;
            for (int i = 0; i < Items.Count; i++)
            {
                Rectangle r = ItemRect(i);
                r.X += AScale.Scale(16);
                r.Width -= AScale.Scale(16);
                string item = (string)Items[i];
                // Math.Max keeps an item without '|' from giving a negative length; its caption is
                // then empty.
                bGraphics.DrawString(item.Substring(0, Math.Max(0, item.IndexOf('|'))), fnt, ASkin.ForeColor, r, strf);
            }
        }
    }
}
