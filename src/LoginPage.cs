/*
 * Builds the sign-in page on the shared auth layout, with a login box prefilled from the saved
 * "last_login" setting, a masked password box, a submit button and a link to registration. Both
 * the button click and Enter in the password box run DoLogin. DoLogin checks the fields, posts the
 * credentials with this machine's HWID to /api/login, and builds a Session from the token and user
 * object in the reply. It then stores the session on the form and switches to the home page.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace RalviFen
{
    public class LoginPage : AuthPage
    {
        private DarkInput login, pass;
        private FlatButton btn;

        public LoginPage(LoaderForm f) : base(f)
        {
            int x = ColumnX, w = ColumnWidth;
            AddLabel("С возвращением!", x - 3, 104, 21f, FontStyle.Bold, Theme.Text);
            AddLabel("Войдите в свой аккаунт RalviFen", x, 146, 10f, FontStyle.Regular, Theme.Muted);

            AddLabel("Логин", x, 196, 9.5f, FontStyle.Bold, Theme.Muted);
            login = AddInput("Введите логин", x, 220, w);
            login.Text = Settings.Get("last_login", "");
            AddLabel("Пароль", x, 276, 9.5f, FontStyle.Bold, Theme.Muted);
            pass = AddInput("Введите пароль", x, 300, w, true);

            btn = AddButton("Войти", x, 370, w, 46);
            btn.Click += async (s, e) => await DoLogin();
            // Suppressing the key press keeps Enter from being passed on to the password box
            // itself.
            pass.Box.KeyDown += async (s, e) => { if (e.KeyCode == Keys.Return) { e.SuppressKeyPress = true; await DoLogin(); } };

            AddLabel("Нет аккаунта?", x + 72, 440, 9.5f, FontStyle.Regular, Theme.Muted);
            var reg = AddLabel("Регистрация", x + 168, 440, 9.5f, FontStyle.Bold, Theme.Accent);
            reg.Cursor = Cursors.Hand;
            reg.Click += (s, e) => F.ShowPage(F.Register);

            Task.Run(() => Hwid.Get()); // прогрев HWID в фоне
        }

        // The page is made once; the login saved by RegisterPage is filled in each time it shows.
        public override void OnShown() { login.Text = Settings.Get("last_login", login.Text); }

        private async Task DoLogin()
        {
            // Busy is set before the first await on the UI thread, so a second click or Enter
            // during a request returns here.
            if (btn.Busy) return;
            // The login is trimmed both here and in the request, while the password is checked and
            // sent exactly as typed.
            if (login.Text.Trim() == "" || pass.Text == "") { F.Notify("Заполните все поля", true); return; }
            btn.Busy = true; btn.Text = "Вход..."; btn.Invalidate();
            // Any exception below, from the network or from reading the reply, becomes an error
            // notice, and finally resets the button on both paths.
            try
            {
                string hwid = await Task.Run(() => Hwid.Get());
                var res = await Api.PostAsync("/api/login", Api.Body("login", login.Text.Trim(), "password", pass.Text, "hwid", hwid));
                var sess = new Session { Token = Api.GetString(res, "token") };
                sess.Update(Api.GetObject(res, "user"));
                F.Session = sess;
                // The saved login comes from the session after Update, not from the typed text.
                Settings.Set("last_login", sess.Login);
                pass.Text = "";
                F.ShowPage(F.Home);
                F.Notify("Добро пожаловать, " + sess.Login + "!", false);
            }
            catch (Exception ex) { F.Notify(ex.Message, true); }
            finally { btn.Busy = false; btn.Text = "Войти"; btn.Invalidate(); }
        }
    }
}
