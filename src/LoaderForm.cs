using System.Drawing;
using System.Windows.Forms;

namespace RalviFen
{
    public class LoaderForm : Form
    {
        public readonly AuthPage Login, Register;
        public readonly MainPage Home;
        /// <summary>
        /// Null while logged out.
        /// </summary>
        public Session Session;
        private readonly Label note = new Label { AutoSize = true, Visible = false, BackColor = Theme.Card, Padding = new Padding(12, 8, 12, 8) };
        private readonly Page[] pages;
        private readonly Timer noteTimer = new Timer { Interval = 4000 };

        public LoaderForm()
        {
            Text = "RalviFen";
            ClientSize = new Size(920, 580);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = Theme.Back;
            note.Font = Theme.Font(9.5f, FontStyle.Bold);
            noteTimer.Tick += (s, e) => { noteTimer.Stop(); note.Visible = false; };
            Controls.Add(note);

            Login = new LoginPage(this);
            Register = new RegisterPage(this);
            Home = new MainPage(this);
            pages = new Page[] { Login, Register, Home };
            foreach (Page p in pages) { p.Visible = false; Controls.Add(p); }
            ShowPage(Login);
        }

        public void ShowPage(Page page)
        {
            foreach (Page p in pages) p.Visible = p == page;
            page.OnShown();
        }

        public void Notify(string text, bool error)
        {
            note.Text = text;
            note.ForeColor = error ? Theme.Bad : Theme.Good;
            note.Location = new Point((ClientSize.Width - note.Width) / 2, ClientSize.Height - note.Height - 6);
            note.Visible = true;
            note.BringToFront();
            noteTimer.Stop(); noteTimer.Start();
        }
    }
}
