using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace RalviFen
{
    public class FlatButton : Control
    {
        /// <summary>
        /// Set while the button's request runs; it is drawn dimmed. Call Invalidate after changing it.
        /// </summary>
        public bool Busy;
        public Color AccentColor = Theme.Accent, AccentColor2 = Theme.Accent2;
        private readonly bool accent;
        private bool hover;

        public FlatButton(string text, bool accent)
        {
            Text = text; this.accent = accent;
            SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor |
                     ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Transparent;
            Font = Theme.Font(10.5f, FontStyle.Bold);
            Cursor = Cursors.Hand;
        }
        protected override void OnMouseEnter(EventArgs e) { hover = true; Invalidate(); base.OnMouseEnter(e); }
        protected override void OnMouseLeave(EventArgs e) { hover = false; Invalidate(); base.OnMouseLeave(e); }
        protected override void OnTextChanged(EventArgs e) { Invalidate(); base.OnTextChanged(e); }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Theme.HighQuality(g);
            using (var p = Theme.Round(new RectangleF(0.5f, 0.5f, Width - 1.5f, Height - 1.5f), 10f))
            {
                if (accent)
                    using (var b = new LinearGradientBrush(new Rectangle(0, 0, Width, Height), AccentColor, AccentColor2, 0f))
                        g.FillPath(b, p);
                else
                    using (var b = new SolidBrush(Theme.Input))
                    using (var pen = new Pen(Theme.InputBorder))
                    {
                        g.FillPath(b, p);
                        g.DrawPath(pen, p);
                    }
                if (hover || Busy)
                    using (var b = new SolidBrush(Busy ? Color.FromArgb(90, 0, 0, 0) : Color.FromArgb(30, 255, 255, 255)))
                        g.FillPath(b, p);
            }
            TextRenderer.DrawText(g, Text, Font, ClientRectangle, accent ? Color.White : Theme.Text,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
