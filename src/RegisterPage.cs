/*
 * Builds the sign-up page with a login and two password boxes, and checks the login against local
 * rules before any request is sent. DoRegister posts the login, password and this machine's HWID
 * to /api/register. On success it saves the login as "last_login", shows the new UID, clears both
 * password boxes and returns to the login page. It does not sign the user in.
 */
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace RalviFen
{
    public class RegisterPage : AuthPage
    {
        private DarkInput login, pass, pass2;
        private FlatButton btn;

        public RegisterPage(LoaderForm f) : base(f)
        {
            int x = ColumnX, w = ColumnWidth;
            AddLabel("Регистрация", x - 3, 84, 21f, FontStyle.Bold, Theme.Text);
            AddLabel("Аккаунт привяжется к этому ПК", x, 124, 10f, FontStyle.Regular, Theme.Muted);

            AddLabel("Логин", x, 164, 9.5f, FontStyle.Bold, Theme.Muted);
            login = AddInput("Например: Player1 (макс. 2 цифры)", x, 186, w);

            AddLabel("Пароль", x, 238, 9.5f, FontStyle.Bold, Theme.Muted);
            pass = AddInput("Минимум 6 символов", x, 260, w, true);

            AddLabel("Повторите пароль", x, 312, 9.5f, FontStyle.Bold, Theme.Muted);
            pass2 = AddInput("Ещё раз пароль", x, 334, w, true);

            btn = AddButton("Создать аккаунт", x, 400, w, 46);
            btn.Click += async (s, e) => await DoRegister();

            AddLabel("Уже есть аккаунт?", x + 64, 466, 9.5f, FontStyle.Regular, Theme.Muted);
            var back = AddLabel("Войти", x + 186, 466, 9.5f, FontStyle.Bold, Theme.Accent);
            back.Cursor = Cursors.Hand;
            back.Click += (s, e) => F.ShowPage(F.Login);
        }

        // Логин: латиница/цифры/_, минимум 2 буквы, не больше 2 цифр
        private static string CheckLogin(string s)
        {
            // The pattern fixes the length at 3 to 16 and allows only ASCII letters, digits and
            // underscore, so the counts below see only those; underscore adds to neither count.
            if (!Regex.IsMatch(s, @"^[A-Za-z0-9_]{3,16}$")) return "Логин: 3-16 символов, только латиница, цифры и _";
            int letters = 0, digits = 0;
            foreach (char ch in s)
            {
                if (char.IsLetter(ch)) letters++;
                else if (char.IsDigit(ch)) digits++;
            }
            // Letters are checked before digits, so "a1234" gets the letters message even though
            // it also has four digits; "Player1" (6 letters, 1 digit) passes.
            if (letters < 2) return "Логин должен содержать буквы (например Player1)";
            if (digits > 2) return "В логине можно не больше 2 цифр (например Player1)";
            return null;
        }

        private async Task DoRegister()
        {
            if (btn.Busy) return;
            // An empty repeat field is not checked here; it is caught by the mismatch test below.
            if (login.Text.Trim() == "" || pass.Text == "") { F.Notify("Заполните все поля", true); return; }
            string lerr = CheckLogin(login.Text.Trim());
            // CheckLogin returns null for a valid login, otherwise the message to show.
            if (lerr != null) { F.Notify(lerr, true); return; }
            if (pass.Text != pass2.Text) { F.Notify("Пароли не совпадают", true); return; }
            btn.Busy = true; btn.Text = "Создание..."; btn.Invalidate();
            try
            {
                string hwid = await Task.Run(() => Hwid.Get());
                var res = await Api.PostAsync("/api/register", Api.Body("login", login.Text.Trim(), "password", pass.Text, "hwid", hwid));
                // The login is saved before switching pages, so the login page finds it when it is
                // shown.
                Settings.Set("last_login", login.Text.Trim());
                F.Notify("Аккаунт создан! Ваш UID: " + Api.GetLong(res, "uid") + ". Теперь войдите", false);
                pass.Text = ""; pass2.Text = "";
                F.ShowPage(F.Login);
            }
            catch (Exception ex) { F.Notify(ex.Message, true); }
            finally { btn.Busy = false; btn.Text = "Создать аккаунт"; btn.Invalidate(); }
        }
    }
}
