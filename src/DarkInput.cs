using System;
using System.Drawing;
using System.Windows.Forms;

namespace RalviFen
{
    public class DarkInput : Control
    {
        public readonly TextBox Box = new TextBox();
        private readonly Label hint;

        public DarkInput(string placeholder, bool password)
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor |
                     ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Transparent;
            Box.BorderStyle = BorderStyle.None;
            Box.BackColor = Theme.Input;
            Box.ForeColor = Theme.Text;
            Box.Font = Theme.Font(10.5f);
            if (password) Box.PasswordChar = '●';
            // The placeholder lies over the empty box; a click on it goes to the box.
            hint = new Label { Text = placeholder, Font = Box.Font, ForeColor = Theme.Muted, BackColor = Theme.Input, Cursor = Cursors.IBeam };
            hint.Click += (s, e) => Box.Focus();
            Box.TextChanged += (s, e) => hint.Visible = Box.Text == "";
            Controls.Add(hint);
            Controls.Add(Box);
        }

        public override string Text
        {
            get { return Box.Text; }
            set { Box.Text = value; }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Box.SetBounds(14, (Height - Box.Height) / 2, Width - 28, Box.Height);
            hint.Bounds = Box.Bounds;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Theme.HighQuality(e.Graphics);
            using (var p = Theme.Round(new RectangleF(0.5f, 0.5f, Width - 1.5f, Height - 1.5f), 10f))
            using (var b = new SolidBrush(Theme.Input))
            using (var pen = new Pen(Theme.InputBorder))
            {
                e.Graphics.FillPath(b, p);
                e.Graphics.DrawPath(pen, p);
            }
        }
    }
}
