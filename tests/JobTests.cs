using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using RalviFen;
using RalviFen.Stubs;
using Xunit;

// Each job runs through a LoaderForm against the stand-in API on a free localhost port, with the
// settings file in a folder of its own.
public class JobTests
{
    static JobTests()
    {
        string home = Path.Combine(Path.GetTempPath(), "ralvifen-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        new ApiServer(port);
        Settings.Set("api_url", "http://localhost:" + port);
    }

    static T Field<T>(object o, string name)
    {
        return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
    }

    static void Raise(Control c, string handler, EventArgs e)
    {
        c.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });
    }

    static void Click(object page, string button) { Raise(Field<Control>(page, button), "OnClick", EventArgs.Empty); }

    static void Until(Func<bool> done)
    {
        var sw = Stopwatch.StartNew();
        while (!done() && sw.ElapsedMilliseconds < 10000) { Application.DoEvents(); Thread.Sleep(10); }
        Assert.True(done());
    }

    static string Note(LoaderForm f) { return Field<Label>(f, "note").Text; }

    static LoaderForm Open()
    {
        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        var f = new LoaderForm();
        f.Show();
        return f;
    }

    static void Register(string login, string password)
    {
        Task.Run(() => Api.PostAsync("/api/register", Api.Body("login", login, "password", password, "hwid", Hwid.Get()))).Wait();
    }

    static LoaderForm LoggedIn(string login)
    {
        Register(login, "secret1");
        var f = Open();
        Field<DarkInput>(f.Login, "login").Text = login;
        Field<DarkInput>(f.Login, "pass").Text = "secret1";
        Click(f.Login, "btn");
        Until(() => f.Home.Visible);
        return f;
    }

    [Fact]
    public void StartOpensOnLogin()
    {
        var f = Open();
        Assert.True(f.Login.Visible);
        Assert.False(f.Register.Visible || f.Home.Visible);
        Assert.Null(f.Session);
    }

    [Fact]
    public void RegisterShowsUidAndFillsLogin()
    {
        var f = Open();
        Raise(f.Login.Controls.OfType<Label>().Single(l => l.Text == "Регистрация"), "OnClick", EventArgs.Empty);
        foreach (var p in new[] { "login", "pass", "pass2" }) Field<DarkInput>(f.Register, p).Text = p == "login" ? "Newcomer" : "secret1";
        Click(f.Register, "btn");
        Until(() => f.Login.Visible);
        Assert.StartsWith("Аккаунт создан! Ваш UID: ", Note(f));
        Assert.Equal("Newcomer", Field<DarkInput>(f.Login, "login").Text);
    }

    [Fact]
    public void LogInKeepsPasswordAfterRefusalThenEnterOpensHome()
    {
        Register("Loginer", "secret1");
        var f = Open();
        var pass = Field<DarkInput>(f.Login, "pass");
        Field<DarkInput>(f.Login, "login").Text = " Loginer ";
        pass.Text = "wrong1";
        Click(f.Login, "btn");
        Until(() => Note(f) == "Неверный логин или пароль");
        Assert.Equal("wrong1", pass.Text);
        pass.Text = "secret1";
        Raise(pass.Box, "OnKeyDown", new KeyEventArgs(Keys.Return));
        Until(() => f.Home.Visible);
        Assert.Equal("Loginer", f.Session.Login);
        Assert.Equal("Нет подписки", Field<Label>(f.Home, "lblSub").Text);
        Assert.Equal("", pass.Text);
    }

    [Fact]
    public void ActivationIsRefusedAndButtonComesBack()
    {
        var f = LoggedIn("Activator");
        Field<DarkInput>(f.Home, "keyInput").Text = "PIVO-1111-2222-3333";
        Click(f.Home, "btnActivate");
        Until(() => Note(f) == "Ключ недействителен или уже использован");
        Assert.Equal("Активировать", Field<FlatButton>(f.Home, "btnActivate").Text);
        Assert.False(f.Session.SubActive);
        Assert.True(f.Home.Visible);
    }

    [Fact]
    public void InjectStopsWithoutSubscription()
    {
        var f = LoggedIn("Injector");
        Click(f.Home, "btnInject");
        Assert.Equal("Нет подписки. Активируйте ключ", Note(f));
        Assert.False(Field<FlatButton>(f.Home, "btnInject").Busy);
    }

    [Fact]
    public void SettingsSurviveANewForm()
    {
        var f = LoggedIn("Settler");
        var ram = Field<Slider>(f.Home, "ram");
        ram.Max = 8192;
        ram.Value = 4096;
        Raise(ram, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 0, 0, 120));
        Field<DarkInput>(f.Home, "nickInput").Text = " Steve_X ";
        var again = Open();
        Assert.Equal(4352, Field<Slider>(again.Home, "ram").Value);
        Assert.Equal("Steve_X", Field<DarkInput>(again.Home, "nickInput").Text);
    }

    [Fact]
    public void LogOutReturnsToLogin()
    {
        var f = LoggedIn("Leaver");
        Click(f.Home, "navLogout");
        Assert.True(f.Login.Visible);
        Assert.Null(f.Session);
    }

    [Fact]
    public void UnknownSessionLeadsBackToLogin()
    {
        var f = LoggedIn("Stale");
        f.Session.Token = "unknown";
        Field<DarkInput>(f.Home, "keyInput").Text = "KEY";
        Click(f.Home, "btnActivate");
        Until(() => f.Login.Visible);
        Assert.Contains("войдите заново", Note(f));
        Assert.Null(f.Session);
    }

    [Fact]
    public void LoginRuleChecksPatternLettersAndDigits()
    {
        var check = typeof(RegisterPage).GetMethod("CheckLogin", BindingFlags.NonPublic | BindingFlags.Static);
        Func<string, string> c = s => (string)check.Invoke(null, new object[] { s });
        Assert.Equal("Логин: 3-16 символов, только латиница, цифры и _", c("ab"));
        Assert.Equal("Логин: 3-16 символов, только латиница, цифры и _", c("Игрок1"));
        Assert.Equal("Логин должен содержать буквы (например Player1)", c("123"));
        Assert.Equal("Логин должен содержать буквы (например Player1)", c("a_1"));
        Assert.Equal("В логине можно не больше 2 цифр (например Player1)", c("Player123"));
        Assert.Null(c("Pl_12"));
    }

    [Fact]
    public void ErrorReplyThrowsTheServersText()
    {
        Register("Twice", "secret1");
        var ex = Assert.Throws<AggregateException>(() => Register("Twice", "secret2"));
        Assert.Equal("Логин уже занят", ex.InnerException.Message);
    }

    [Fact]
    public void FormatSubShowsForeverOrDate()
    {
        Assert.Equal("навсегда", Api.FormatSub(-1));
        Assert.Equal("01.01.2026", Api.FormatSub(1767268800));
    }

    [Fact]
    public void SliderKeepsValueInRangeOnAStep()
    {
        var s = new Slider { Min = 1024, Max = 4096, Step = 256 };
        s.Value = 9999;
        Assert.Equal(4096, s.Value);
        s.Value = 0;
        Assert.Equal(1024, s.Value);
        s.Value = 1300;
        Assert.Equal(1280, s.Value);
        s.Max = 4000;
        s.Value = 4000;
        Assert.Equal(3840, s.Value);
    }
}
