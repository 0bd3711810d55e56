/*
 * A ProgressBar that, after each paint message, draws its current percentage as centred text over
 * the bar.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Permissions;

namespace csv2excel
{
    public class PercentageProgressBar : ProgressBar
    {
        /// <summary>
        /// 0x000F is the Win32 WM_PAINT message number.
        /// </summary>
        private int WM_PAINT = 0x000F;

        [SecurityPermissionAttribute(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        protected override void WndProc(ref Message m)
        {
            // The base paints the bar first, so the text drawn afterwards stays on top of it.
            base.WndProc(ref m);
            if (m.Msg == WM_PAINT)
            {
                // Percentage of the current range. Example: Value 50 in 0..200 gives 25%.
                // An empty range (Maximum equal to Minimum) shows 0%.
                double fraction = (this.Maximum == this.Minimum) ? 0 : (double)(this.Value - this.Minimum) / (this.Maximum - this.Minimum);
                string text = string.Format("{0}%", (int)(fraction * 100));
                TextFormatFlags flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;

                using (Graphics g = this.CreateGraphics())
                {
                    TextRenderer.DrawText(g, text, this.Font, this.ClientRectangle, SystemColors.ControlText, flags);
                }
            }
        }
    }
}
