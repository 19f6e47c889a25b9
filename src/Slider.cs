using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace RalviFen
{
    public class Slider : Control
    {
        public int Min, Max = 100, Step = 1;
        public event EventHandler ValueChanged;
        private int value;
        private const int Pad = 10;

        public Slider()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.Selectable |
                     ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Transparent;
            Cursor = Cursors.Hand;
        }

        /// <summary>
        /// Kept within Min..Max, on the nearest Step from Min.
        /// </summary>
        public int Value
        {
            get { return value; }
            set
            {
                int v = Min + (int)Math.Round((double)(Math.Max(Min, Math.Min(Max, value)) - Min) / Step) * Step;
                if (v > Max) v -= Step;
                if (v == this.value) return;
                this.value = v;
                Invalidate();
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void MoveTo(int x)
        {
            Value = Min + (int)((long)(x - Pad) * (Max - Min) / Math.Max(1, Width - 2 * Pad));
        }

        // Each handler moves the value before the base call, so the MouseUp and MouseWheel
        // events see the new value.
        protected override void OnMouseDown(MouseEventArgs e) { Focus(); if (e.Button == MouseButtons.Left) MoveTo(e.X); base.OnMouseDown(e); }
        protected override void OnMouseMove(MouseEventArgs e) { if (e.Button == MouseButtons.Left) MoveTo(e.X); base.OnMouseMove(e); }
        protected override void OnMouseUp(MouseEventArgs e) { if (e.Button == MouseButtons.Left) MoveTo(e.X); base.OnMouseUp(e); }
        protected override void OnMouseWheel(MouseEventArgs e) { Value += Math.Sign(e.Delta) * Step; base.OnMouseWheel(e); }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Theme.HighQuality(g);
            float w = Width - 2 * Pad, y = Height / 2f - 3;
            float x = Pad + (Max > Min ? w * (value - Min) / (Max - Min) : 0);
            using (var p = Theme.Round(new RectangleF(Pad, y, w, 6), 3))
            using (var b = new SolidBrush(Theme.InputBorder)) g.FillPath(b, p);
            if (x > Pad + 6)
                using (var p = Theme.Round(new RectangleF(Pad, y, x - Pad, 6), 3))
                using (var b = new LinearGradientBrush(new RectangleF(Pad, y, w, 6), Theme.Accent2, Theme.Accent, 0f)) g.FillPath(b, p);
            using (var b = new SolidBrush(Color.White)) g.FillEllipse(b, x - 8, Height / 2f - 8, 16, 16);
        }
    }
}
