using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace RalviFen
{
    public class Page : Panel
    {
        /// <summary>
        /// Filled as rounded cards under everything else the page draws.
        /// </summary>
        public List<Rectangle> Cards = new List<Rectangle>();

        public Page()
        {
            Dock = DockStyle.Fill;
            BackColor = Theme.Back;
            DoubleBuffered = true;
        }

        public virtual void OnShown() { }

        public Label AddLabel(string text, int x, int y, float size, FontStyle style, Color color)
        {
            return Add(new Label { Text = text, Location = new Point(x, y), AutoSize = true, Font = Theme.Font(size, style),
                ForeColor = color, BackColor = Color.Transparent });
        }

        public DarkInput AddInput(string placeholder, int x, int y, int w, bool password = false)
        {
            return Add(new DarkInput(placeholder, password) { Bounds = new Rectangle(x, y, w, 42) });
        }

        public FlatButton AddButton(string text, int x, int y, int w, int h, bool accent = true)
        {
            return Add(new FlatButton(text, accent) { Bounds = new Rectangle(x, y, w, h) });
        }

        T Add<T>(T c) where T : Control { Controls.Add(c); return c; }

        protected override void OnPaint(PaintEventArgs e)
        {
            Theme.HighQuality(e.Graphics);
            using (var b = new SolidBrush(Theme.Card))
                foreach (Rectangle r in Cards)
                    using (var p = Theme.Round(r, 14)) e.Graphics.FillPath(b, p);
            base.OnPaint(e);
        }
    }
}
