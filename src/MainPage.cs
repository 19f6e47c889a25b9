/*
 * Builds the signed-in main screen, which has a home tab for key activation and launching the game
 * and a settings tab for memory and nickname. The sidebar buttons switch between the two tabs.
 * Each tab's controls are recorded through Home or Set, and ShowTab toggles their visibility and
 * swaps the inherited Cards list. Session data lives on the owning LoaderForm: Activate and Inject
 * refresh it from the server's "user" object, then ShowSession copies it into the labels and the
 * launch button. OnPaint draws the avatar, plus the account card, hero card and progress bar on
 * the home tab, reading progress as SetProgress updates it during Inject.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace RalviFen {
    public class MainPage : Page {
        /// <summary>
        /// Owning form, which supplies the session, page navigation and notifications.
        /// </summary>
        LoaderForm F;
        Label lblUser, lblUid, lblSub, lblRam, lblStatus;
        DarkInput keyInput, nickInput;
        FlatButton btnActivate, btnInject;
        NavButton navHome, navSettings, navLogout;
        Slider ram;
        /// <summary>
        /// OnPaint reads this to stop after the avatar when the settings tab is shown.
        /// </summary>
        bool settingsTab;
        /// <summary>
        /// Filled by Home and Set in the constructor, so ShowTab can toggle each tab without
        /// walking the control tree.
        /// </summary>
        readonly List<Control> homeCtl = new List<Control>(), setCtl = new List<Control>();
        /// <summary>
        /// Both tabs share the header and sidebar cards; home adds the key card, accRect and
        /// heroRect, while settings adds one large panel.
        /// </summary>
        readonly List<Rectangle> homeCards = new List<Rectangle>(), setCards = new List<Rectangle>();

        /// <summary>
        /// Returns its argument so a creation call can be registered and assigned in one
        /// expression.
        /// </summary>
        T Home<T>(T c) where T : Control { homeCtl.Add(c); return c; }
        T Set<T>(T c) where T : Control { setCtl.Add(c); return c; }

        public MainPage(LoaderForm f) {
            F = f;
            Rectangle cardAccount = new Rectangle(24, 24, 800, 56);
            Rectangle cardSidebar = new Rectangle(24, 96, 64, 460);
            Rectangle cardKey = new Rectangle(104, 96, 300, 170);

            homeCards.Add(cardAccount); homeCards.Add(cardSidebar); homeCards.Add(cardKey);
            // accRect and heroRect are readonly field initializers, which run before the
            // constructor body, so they already hold their values here.
            homeCards.Add(accRect); homeCards.Add(heroRect);
            setCards.Add(cardAccount); setCards.Add(cardSidebar); setCards.Add(new Rectangle(104, 96, 792, 460));

            // профиль слева
            lblUser = AddLabel("user", 82, 30, 11.5f, FontStyle.Bold, Theme.Text);
            lblUid = AddLabel("UID: 0", 82, 52, 8.5f, FontStyle.Regular, Theme.Muted);
            // подписка справа в шапке
            lblSub = AddLabel("Нет подписки", 600, 42, 9.5f, FontStyle.Bold, Theme.Bad);

            navHome = new NavButton("\uE80F", "Главная") { Bounds = new Rectangle(34, 110, 44, 44) };
            navSettings = new NavButton("\uE713", "Настройки") { Bounds = new Rectangle(34, 162, 44, 44) };
            navLogout = new NavButton("\uE7E8", "Выйти из аккаунта") { Bounds = new Rectangle(34, 498, 44, 44) };
            navHome.Click += (s, e) => ShowTab(false);
            navSettings.Click += (s, e) => ShowTab(true);
            // Logging out drops the session before returning to the login page.
            navLogout.Click += (s, e) => { F.Session = null; F.ShowPage(F.Login); };
            Controls.Add(navHome); Controls.Add(navSettings); Controls.Add(navLogout);

            Home(AddLabel("Активация ключа", 124, 112, 11f, FontStyle.Bold, Theme.Text));
            Home(AddLabel("Введите ключ, чтобы получить подписку", 124, 136, 8.5f, FontStyle.Regular, Theme.Muted));
            keyInput = Home(AddInput("PIVO-XXXX-XXXX-XXXX", 124, 162, 260, false));
            btnActivate = Home(AddButton("Активировать", 124, 212, 260, 34, false));
            btnActivate.Click += async (s, e) => await Activate();

            // Placed from heroRect's bottom: status at Bottom-116, then the progress bar OnPaint
            // draws at Bottom-90, then the button from Bottom-74 to Bottom-22.
            lblStatus = Home(AddLabel("", heroRect.X + 28, heroRect.Bottom - 116, 9.5f, FontStyle.Regular, Theme.Muted));
            btnInject = Home(AddButton("INJECT", heroRect.X + 24, heroRect.Bottom - 74, heroRect.Width - 48, 52, true));
            btnInject.Font = Theme.Font(13, FontStyle.Bold);
            btnInject.Click += async (s, e) => await Inject();

            // settings tab
            Set(AddLabel("Настройки", 124, 114, 15f, FontStyle.Bold, Theme.Text));
            Set(AddLabel("Параметры запуска RalviFen 1.21.11", 126, 144, 9f, FontStyle.Regular, Theme.Muted));
            Set(AddLabel("Оперативная память (RAM)", 126, 190, 10f, FontStyle.Bold, Theme.Text));
            lblRam = Set(AddLabel("2048 MB", 800, 190, 10f, FontStyle.Bold, Theme.Accent));
            ram = Set(new Slider());
            // The total is used both for the slider maximum and for the hint label below.
            int tot = Native.TotalRamMb();
            // Reserves 1024 MB and floors to the step; with 16384 MB total, (16384-1024)/256*256 =
            // 15360. Small totals still get at least 2048.
            ram.Min = 1024; ram.Step = 256; ram.Max = Math.Max(2048, (tot - 1024) / ram.Step * ram.Step);
            ram.Bounds = new Rectangle(116, 216, 768, 30);
            // Falls back to 4096 when the saved value is not an integer.
            int rv; if (!int.TryParse(Settings.Get("ram", "4096"), out rv)) rv = 4096;
            // Caps a saved value that exceeds this machine's maximum.
            ram.Value = Math.Min(rv, ram.Max);
            lblRam.Text = ram.Value + " MB";
            // Keeps the label's right edge at x=876 as its text width changes.
            ram.ValueChanged += (s, e) => { lblRam.Text = ram.Value + " MB"; lblRam.Left = 876 - lblRam.Width; };
            // Saving happens on mouse release or wheel, not on every ValueChanged during a drag.
            ram.MouseUp += (s, e) => Settings.Set("ram", ram.Value.ToString());
            ram.MouseWheel += (s, e) => Settings.Set("ram", ram.Value.ToString());
            Controls.Add(ram);
            Set(AddLabel("Всего памяти на ПК: " + tot + " MB  •  рекомендуется 4096–8192 MB", 126, 252, 8.5f, FontStyle.Regular, Theme.Muted));
            Set(AddLabel("Ник в игре", 126, 306, 10f, FontStyle.Bold, Theme.Text));
            nickInput = Set(AddInput("Ник", 124, 334, 360, false));
            // Nickname is limited to 16 characters.
            nickInput.Box.MaxLength = 16;
            nickInput.Text = Settings.Get("nick", "");
            // Each edit saves the trimmed text, so OnShown's default nickname is saved too.
            nickInput.Box.TextChanged += (s, e) => Settings.Set("nick", nickInput.Text.Trim());
            Set(AddLabel("Под этим ником вы будете в игре. Настройки сохраняются автоматически", 126, 386, 8.5f, FontStyle.Regular, Theme.Muted));

            ShowTab(false);
        }

        void ShowTab(bool settings) {
            settingsTab = settings;
            // Suspending layout batches all visibility changes into one layout pass.
            SuspendLayout();
            // скрываем вкладки через кэшированные списки — без сканирования дерева контролов
            foreach (Control c in homeCtl) c.Visible = !settings;
            foreach (Control c in setCtl) c.Visible = settings;
            ResumeLayout();
            // The card list changes together with the controls; the Invalidate below repaints with
            // it.
            Cards = settings ? setCards : homeCards;
            navHome.Active = !settings; navSettings.Active = settings;
            navHome.Invalidate(); navSettings.Invalidate();
            // Applies the same right alignment as the slider handler, now that the label is
            // visible.
            if (settings) lblRam.Left = 876 - lblRam.Width;
            Invalidate();
        }

        /// <summary>
        /// On every show, the page returns to the home tab, refreshes session labels and, if the
        /// nickname is empty, defaults it to the login.
        /// </summary>
        public override void OnShown() {
            ShowTab(false);
            ShowSession();
            if (nickInput.Text == "" && F.Session != null) nickInput.Text = F.Session.Login;
            lblRam.Left = 876 - lblRam.Width;
        }

        void ShowSession() {
            Session s = F.Session;
            // Without a session, the labels keep their previous text.
            if (s == null) return;
            lblUser.Text = s.Login;
            lblUid.Text = "UID: " + s.Uid;
            if (s.SubActive) {
                // A SubUntil of -1 marks a permanent subscription; other values go through
                // Api.FormatSub.
                lblSub.Text = s.SubUntil == -1 ? "Подписка: навсегда" : "Подписка до " + Api.FormatSub(s.SubUntil);
                lblSub.ForeColor = Theme.Good;
                btnInject.Text = "INJECT";
                btnInject.AccentColor = Theme.Accent; btnInject.AccentColor2 = Theme.Accent2;
                lblStatus.Text = "Готово к запуску";
            } else {
                lblSub.Text = "Нет подписки";
                lblSub.ForeColor = Theme.Bad;
                btnInject.Text = "НЕТ ПОДПИСКИ";
                // The button is greyed out but still clickable; Inject rejects the click when
                // there is no subscription.
                btnInject.AccentColor = Color.FromArgb(70, 70, 86); btnInject.AccentColor2 = Color.FromArgb(50, 50, 64);
                lblStatus.Text = "Для запуска нужна подписка — активируйте ключ";
            }
            // Right-aligns the subscription label to x=804.
            lblSub.Left = 804 - lblSub.Width;
            btnInject.Invalidate();
            Invalidate();
        }

        async Task Activate() {
            // The Busy flag blocks a second activation while the request is awaited.
            if (btnActivate.Busy) return;
            string key = keyInput.Text.Trim();
            if (key == "") { F.Notify("Введите ключ", true); return; }
            btnActivate.Busy = true; btnActivate.Text = "Проверка...";
            try {
                // Sends the session token and key; on any outcome, finally restores the button's
                // Busy state and caption.
                var r = await Api.PostAsync("/api/activate", Api.Body("token", F.Session.Token, "key", key));
                F.Session.Update(Api.GetObject(r, "user"));
                long days = Api.GetLong(r, "days");
                keyInput.Text = "";
                // A days value of zero or less is reported as a permanent subscription.
                F.Notify(days <= 0 ? "Ключ активирован: подписка навсегда!" : "Ключ активирован: +" + days + " дн.", false);
                ShowSession();
            } catch (Exception ex) { HandleError(ex); } finally { btnActivate.Busy = false; btnActivate.Text = "Активировать"; }
        }

        /// <summary>
        /// Every error is shown; a message containing "войдите заново" also clears the session and
        /// returns to the login page.
        /// </summary>
        void HandleError(Exception ex) {
            F.Notify(ex.Message, true);
            if (ex.Message.Contains("войдите заново")) { F.Session = null; F.ShowPage(F.Login); }
        }

        /// <summary>
        /// -1 means no fill; OnPaint draws the bar fill only when the value is above zero.
        /// </summary>
        int progress = -1;

        void SetProgress(int p, string text) {
            progress = p; lblStatus.Text = text;
            // Repaints only the hero card, where the bar and status live.
            Invalidate(heroRect); // прогресс-полоса внутри hero-карточки
        }

        async Task Inject() {
            if (btnInject.Busy) return;
            // Subscription state is checked locally before any request is made.
            if (!F.Session.SubActive) { F.Notify("Нет подписки. Активируйте ключ", true); return; }
            string nick = nickInput.Text.Trim();
            if (nick == "") { F.Notify("Введите ник", true); return; }
            btnInject.Busy = true; btnInject.Text = "ЗАПУСК..."; btnInject.Invalidate();
            // Finally hides the fill, clears Busy and calls ShowSession, which restores the button
            // text and colours whether launch succeeded or failed.
            try {
                SetProgress(10, "Проверка подписки...");
                // Sends the token and the Hwid.Get() value; the response's "user" object refreshes
                // the session.
                var r = await Api.PostAsync("/api/launch", Api.Body("token", F.Session.Token, "hwid", Hwid.Get()));
                F.Session.Update(Api.GetObject(r, "user"));
                SetProgress(40, "Сборка запуска Fabric 1.21.11...");
                // The slider is read on the UI thread, because the Task.Run lambda runs on a pool
                // thread where controls must not be touched.
                int mem = ram.Value;
                Process proc = await Task.Run(() => McLauncher.Launch(nick, mem));
                SetProgress(75, "Запуск Minecraft (" + mem + " MB)...");
                // Watches the process for 12 × 500 ms = 6 s; an early exit throws with the exit
                // code, and HandleError shows it.
                for (int i = 0; i < 12; i++) {
                    await Task.Delay(500);
                    if (proc.HasExited) throw new Exception("Minecraft закрылся сразу (код " + proc.ExitCode + "). Подробности: папка игры\\logs\\latest.log");
                }
                SetProgress(100, "Клиент запущен!");
                F.Notify("RalviFen 1.21.11 запускается — окно игры появится через несколько секунд", false);
                // Leaves the full bar visible for 1.5 s before finally resets it.
                await Task.Delay(1500);
            } catch (Exception ex) { HandleError(ex); } finally { progress = -1; btnInject.Busy = false; ShowSession(); }
        }

        /// <summary>
        /// Fixed card rectangles for the account and hero cards on the home tab, shared by layout
        /// and painting.
        /// </summary>
        readonly Rectangle heroRect = new Rectangle(420, 96, 476, 460);
        readonly Rectangle accRect = new Rectangle(104, 282, 300, 274);

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            Theme.HighQuality(g);
            Session s = F.Session;

            // аватар в шапке сайдбара
            Rectangle av = new Rectangle(38, 32, 38, 38);
            using (LinearGradientBrush lg = new LinearGradientBrush(av, Theme.Accent, Theme.Accent2, 45f)) g.FillEllipse(lg, av);
            // The avatar shows the login's first letter in upper case, or "?" when there is no
            // session or the login is empty.
            string letter = s != null && s.Login.Length > 0 ? s.Login.Substring(0, 1).ToUpper() : "?";
            using (Font f = Theme.Font(14, FontStyle.Bold))
                TextRenderer.DrawText(g, letter, f, av, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);

            // The settings tab draws only the avatar; everything below is home-tab content.
            if (settingsTab) return;
            // карточка «Аккаунт» — инфо профиля
            Rectangle ar = accRect;
            using (Font f = Theme.Font(11f, FontStyle.Bold))
                TextRenderer.DrawText(g, "Аккаунт", f, new Point(ar.X + 20, ar.Y + 16), Theme.Text);
            // Rows are rebuilt on each paint from the session, the nickname box and the slider.
            string[,] rows = new string[,] { { "Логин", s != null ? s.Login : "—" },
                { "UID", s != null ? s.Uid.ToString() : "—" },
                { "Подписка", s == null ? "—" : s.SubActive ? Api.FormatSub(s.SubUntil) : "нет" },
                { "Ник в игре", nickInput.Text.Trim() == "" ? "—" : nickInput.Text.Trim() },
                { "RAM", ram.Value + " MB" } };
            using (Font fk = Theme.Font(9.5f), fv = Theme.Font(9.5f, FontStyle.Bold))
            using (Pen line = new Pen(Color.FromArgb(30, 255, 255, 255))) {
                for (int i = 0; i < rows.GetLength(0); i++) {
                    // Rows are spaced 42 px apart, starting 56 px below the card top.
                    int y = ar.Y + 56 + i * 42;
                    TextRenderer.DrawText(g, rows[i, 0], fk, new Point(ar.X + 20, y), Theme.Muted);
                    // Row index 2 is the subscription, coloured by its state.
                    Color valColor = i == 2 ? (s != null && s.SubActive ? Theme.Good : Theme.Bad) : Theme.Text;
                    TextRenderer.DrawText(g, rows[i, 1], fv, new Rectangle(ar.X + 110, y, ar.Width - 130, 20), valColor, TextFormatFlags.EndEllipsis | TextFormatFlags.Right);
                    // Divider lines go under every row except the last.
                    if (i < rows.GetLength(0) - 1) g.DrawLine(line, ar.X + 20, y + 30, ar.Right - 20, y + 30);
                }
            }

            // hero-карточка «Пуск» — клиппинг по скруглению + светящееся кольцо из угла
            Rectangle h = heroRect;
            // Clipping to the rounded card keeps the glow and stripes from spilling past its
            // corners.
            using (GraphicsPath clip = Theme.Round(h, 14)) {
                g.SetClip(clip);
                using (GraphicsPath gp = new GraphicsPath()) {
                    // The ellipse sits up and to the right, partly outside the card, so only a
                    // corner glow remains after clipping.
                    gp.AddEllipse(h.Right - 330, h.Y - 160, 520, 460);
                    using (PathGradientBrush pg = new PathGradientBrush(gp)) {
                        pg.CenterColor = Color.FromArgb(90, Theme.Accent);
                        pg.SurroundColors = new Color[] { Color.FromArgb(0, Theme.Accent) };
                        g.FillPath(pg, gp);
                    }
                }
                // Each stripe rises at 45° from the bottom edge; starting x at -Height lets
                // stripes also cover the card's lower-left area.
                using (Pen lines = new Pen(Color.FromArgb(14, 255, 255, 255)))
                    for (int x = -h.Height; x < h.Width; x += 26)
                        g.DrawLine(lines, h.X + x, h.Bottom, h.X + x + h.Height, h.Y);
                g.ResetClip();
            }

            using (Font small = Theme.Font(9f, FontStyle.Bold))
                TextRenderer.DrawText(g, "MINECRAFT 1.21.11", small, new Point(h.X + 28, h.Y + 30), Theme.Accent);
            using (Font title = Theme.Font(32, FontStyle.Bold))
            using (LinearGradientBrush tb = new LinearGradientBrush(new Rectangle(h.X + 24, h.Y + 50, 330, 60), Color.White,
                Color.FromArgb(200, 180, 255), 0f))
                g.DrawString("RalviFen", title, tb, h.X + 20, h.Y + 50);
            using (Font small = Theme.Font(12.5f))
                TextRenderer.DrawText(g, "Inject RalviFen 1.21.11", small, new Point(h.X + 28, h.Y + 108), Theme.Text);

            string[] info = { "Версия:  1.21.11", "RAM:  " + ram.Value + " MB",
                "Статус:  " + (s != null && s.SubActive ? "подписка активна" : "нет подписки") };
            using (Font f = Theme.Font(10))
            for (int i = 0; i < info.Length; i++) {
                // The status dot (index 2) turns red when there is no active subscription.
                using (SolidBrush d = new SolidBrush(i == 2 && (s == null || !s.SubActive) ? Theme.Bad : Theme.Accent))
                    g.FillEllipse(d, h.X + 30, h.Y + 166 + i * 30, 6, 6);
                TextRenderer.DrawText(g, info[i], f, new Point(h.X + 44, h.Y + 158 + i * 30), Theme.Muted);
            }

            // Background track of the progress bar, always drawn.
            RectangleF bar = new RectangleF(h.X + 28, h.Bottom - 90, h.Width - 56, 6);
            using (GraphicsPath p = Theme.Round(bar, 3))
            using (SolidBrush sb = new SolidBrush(Theme.InputBorder)) g.FillPath(sb, p);
            // Fill width is proportional: at 40 on a 420 px track (476-56), the fill is 168 px.
            if (progress > 0)
                using (GraphicsPath p = Theme.Round(new RectangleF(bar.X, bar.Y, bar.Width * progress / 100f, bar.Height), 3))
                using (LinearGradientBrush lb = new LinearGradientBrush(bar, Theme.Accent2, Theme.Accent, 0f))
                    g.FillPath(lb, p);
        }
    }
}
