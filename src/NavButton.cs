/*
 * An owner-drawn navigation button whose text is an icon glyph in the Segoe MDL2 Assets font, with
 * the tip shown as a tooltip. Painting fills a rounded rectangle with the accent gradient when
 * Active, or a faint white overlay while hovered. In those two states the glyph is drawn white,
 * otherwise muted. Active is a plain field, so code that changes it must call Invalidate to see
 * the new look.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace RalviFen
{
    public class NavButton : Control
    {
        public bool Active;
        private bool hover;
        public string Tip;

        public NavButton(string glyph, string tip)
        {
            Text = glyph; Tip = tip;
            // These styles let the control paint itself over a transparent background with double
            // buffering.
            SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor |
                     ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Transparent;
            Font = new Font("Segoe MDL2 Assets", 14f);
            Cursor = Cursors.Hand;
            new ToolTip().SetToolTip(this, tip);
        }
        protected override void OnMouseEnter(System.EventArgs e) { hover = true; Invalidate(); base.OnMouseEnter(e); }
        protected override void OnMouseLeave(System.EventArgs e) { hover = false; Invalidate(); base.OnMouseLeave(e); }
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Theme.HighQuality(g);
            // The half-pixel inset keeps the antialiased outline inside the control: for a width
            // of 40 the shape spans 0.5 to 39.0.
            RectangleF r = new RectangleF(0.5f, 0.5f, Width - 1.5f, Height - 1.5f);
            if (Active)
            {
                // The gradient covers the whole control at 45 degrees, running from Accent toward
                // Accent2.
                using (var p = Theme.Round(r, 12f))
                using (var b = new LinearGradientBrush(new Rectangle(0, 0, Width, Height), Theme.Accent, Theme.Accent2, 45f))
                    g.FillPath(b, p);
            }
            else if (hover)
            {
                // Alpha 40 out of 255 gives a light white wash over the background.
                using (var p = Theme.Round(r, 12f))
                using (var b = new SolidBrush(Color.FromArgb(40, 255, 255, 255)))
                    g.FillPath(b, p);
            }
            TextRenderer.DrawText(g, Text, Font, ClientRectangle,
                Active || hover ? Color.White : Theme.Muted,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
