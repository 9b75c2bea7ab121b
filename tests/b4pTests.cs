// The program's jobs, run as its Main runs it (config.txt beside b4p.exe), against the stand-in rp5 server
// serving station files that each test writes.
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Dbasic;
using NUnit.Framework;

/// <summary>
/// Every test shares one station file and one set of registry keys, so each assertion reads what
/// the latest Refresh wrote.
/// </summary>
[TestFixture]
public class b4pTests
{
    /// <summary>
    /// Key under HKEY_LOCAL_MACHINE holding Updated, CondensedPage and Page1 to Page4.
    /// </summary>
    const string Root = @"Software\Microsoft\CHome\rp5weather";
    const string Skin = @"\Program Files\Selrovel\rp5weather\Default\";
    static string data = Path.Combine(Path.GetTempPath(), "rp5weather-tests");

    [TestFixtureSetUp]
    public void StartServer()
    {
        Directory.CreateDirectory(data);
        // The server runs on a background thread so its endless loop doesn't keep the test process
        // alive; port 8056 must match the proxy below.
        new Thread(() => Server.Main(new string[] { "8056", data })) { IsBackground = true }.Start();
        WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", 8056);
        // Gives the listener time to start before any request.
        Thread.Sleep(500);
    }

    // A time step in rp5's layout: pairs of tag and value replace its values.
    static string Step(params string[] tagsAndValues)
    {
        string step = "<timestep><time_step>3</time_step><datetime>2013-8-07 15:00</datetime><G>1</G><HHii>15:00</HHii>" +
            "<cloud_cover>40</cloud_cover><precipitation>0.4</precipitation><pressure>745</pressure><temperature>1</temperature>" +
            "<humidity>81</humidity><wind_direction>СЗ</wind_direction><wind_velocity>4</wind_velocity><falls>1</falls><drops>2</drops></timestep>";
        // Each pair replaces the text from the opening tag to the next '<', so Step("temperature",
        // "7") turns "<temperature>1" into "<temperature>7", and an empty value leaves
        // "<temperature></temperature>".
        for (int i = 0; i < tagsAndValues.Length; i += 2)
            step = Regex.Replace(step, "<" + tagsAndValues[i] + ">[^<]*", "<" + tagsAndValues[i] + ">" + tagsAndValues[i + 1]);
        return step;
    }

    static string[] Steps(string tag, params string[] values)
    {
        // One step per value; page k is filled from step k.
        return Array.ConvertAll(values, value => Step(tag, value));
    }

    // Writes station 4429 (the one in config.txt) with the steps given, runs the program once and answers No to
    // an error dialog: returns the dialog's text, or null when none was shown.
    static string Refresh(params string[] steps)
    {
        string file = Path.Combine(data, "4429.xml");
        // Deleted first so that Refresh() with no steps leaves no file and the server answers 404.
        File.Delete(file);
        if (steps.Length > 0)
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"windows-1251\"?><point><point_name_trim>Москва</point_name_trim>" +
                "<point_date_time>2013-8-07 12:00</point_date_time>" + string.Concat(steps) + "</point>", Encoding.UTF8);
        // The program runs on its own thread because a modal dialog blocks it; this thread polls
        // every 100 ms until the program ends.
        Thread program = new Thread(() => new b4p(new string[0]));
        program.Start();
        string shown = null;
        while (!program.Join(100))
        {
            if (Application.OpenForms.Count == 0 || !Application.OpenForms[0].Visible)
                continue;
            Form dialog = Application.OpenForms[0];
            // Read by reflection from a private field; a dialog seen on several polls is read
            // again, and the last text read wins.
            shown = (string)dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
            // Set on the form's own thread through Invoke, which closes the modal dialog and lets
            // the program continue.
            dialog.Invoke((MethodInvoker)delegate { dialog.DialogResult = DialogResult.No; });
        }
        return shown;
    }

    static object Value(string key, string name)
    {
        // An absent value name gives null.
        using (Microsoft.Win32.RegistryKey opened = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(key))
            return opened.GetValue(name);
    }

    // The value of that name on Page1 to Page4.
    static string[] Pages(string name)
    {
        return Array.ConvertAll(new int[] { 1, 2, 3, 4 }, page => (string)Value(Root + @"\Page" + page, name));
    }

    [Test]
    public void ARefreshWritesFourPagesToBothTrees()
    {
        // Temperatures 1 to 4 prove that page k holds step k; Page4's other values come from
        // Step's defaults.
        Assert.IsNull(Refresh(Steps("temperature", "1", "2", "3", "4")));
        string[] names = { "img1", "img2", "dn", "day", "datetime", "falls", "cloud_cover", "wind" };
        string[] expected = { Skin + "2d.png", Skin + "d1.png", "День", "Среда", "07 августа", "Дождь", "Переменная облачность", "СЗ" };
        foreach (string root in new string[] { Root, @"Security\CHome\DefaultSettings\rp5weather" })
        {
            for (int page = 1; page <= 4; page++)
                Assert.AreEqual("+" + page + " °C", Value(root + @"\Page" + page, "temperature"));
            for (int i = 0; i < names.Length; i++)
                Assert.AreEqual(expected[i], Value(root + @"\Page4", names[i]), names[i]);
        }
    }

    [Test]
    public void ARefreshFillsTheCondensedLabelFromTheFirstStep()
    {
        // Only the first step's -3 appears; the bracketed time isn't set by the station data, so
        // any digits match.
        Assert.IsNull(Refresh(Steps("temperature", "-3", "1", "1", "1")));
        StringAssert.IsMatch(@"^Москва 15:00: -3 °C, 40%, 0\.4 мм, 745 мм рт\. ст\., 81%, СЗ 4 м/с \(\d\d:\d\d\)$",
            (string)Value(Root + @"\CondensedPage", "PluginLabel"));
    }

    [Test]
    public void UpdatedIsOneOnlyAfterARefreshAndAFailureIsShown()
    {
        // With no file the server answers 404, the program shows an error from __main_save, and
        // Updated drops from 1 to 0.
        Assert.IsNull(Refresh(Step(), Step(), Step(), Step()));
        Assert.AreEqual(1, Value(Root, "Updated"));
        StringAssert.StartsWith("An error occurred on sub __main_save.", Refresh());
        Assert.AreEqual(0, Value(Root, "Updated"));
    }

    [Test]
    public void CloudCoverGivesTheIconAndTheText()
    {
        // Icons change between 10 and 25, 30 and 50, and 70 and 75. The text uses other cut
        // points: 10 shares its icon with 9 but its text with 25, and 70 shares its text with 75
        // but its icon with 50.
        Refresh(Steps("cloud_cover", "9", "25", "30", "50"));
        CollectionAssert.AreEqual(new string[] { Skin + "1d.png", Skin + "2d.png", Skin + "2d.png", Skin + "3d.png" }, Pages("img1"));
        CollectionAssert.AreEqual(new string[] { "Ясно", "Небольшая облачность", "Переменная облачность", "Облачно с прояснениями" }, Pages("cloud_cover"));
        Refresh(Steps("cloud_cover", "70", "75", "90", "10"));
        CollectionAssert.AreEqual(new string[] { Skin + "3d.png", Skin + "4d.png", Skin + "4d.png", Skin + "1d.png" }, Pages("img1"));
        CollectionAssert.AreEqual(new string[] { "Значительная облачность", "Значительная облачность", "Пасмурная погода", "Небольшая облачность" }, Pages("cloud_cover"));
    }

    [Test]
    public void FallsAndDropsGiveTheIconAndTheText()
    {
        Refresh(Step("falls", "0", "drops", "0"), Step("falls", "1", "drops", "2"), Step("falls", "2", "drops", "5"), Step("falls", "3", "drops", "6"));
        CollectionAssert.AreEqual(new string[] { Skin + "clear.png", Skin + "d1.png", Skin + "ds2.png", Skin + "s3.png" }, Pages("img2"));
        CollectionAssert.AreEqual(new string[] { "Без осадков", "Дождь", "Дождь со снегом", "Снег" }, Pages("falls"));
    }

    [Test]
    public void EmptyValuesAreReadAsZero()
    {
        // Empty cloud_cover and falls give what 9 and falls 0 give elsewhere; empty drops beside
        // falls 1 gives d1.png, as drops 2 did in the falls test.
        Refresh(Step("cloud_cover", "", "falls", ""), Step("drops", ""), Step(), Step());
        CollectionAssert.AreEqual(new string[] { Skin + "1d.png", "Ясно", Skin + "clear.png", "Без осадков", Skin + "d1.png" },
            new string[] { Pages("img1")[0], Pages("cloud_cover")[0], Pages("img2")[0], Pages("falls")[0], Pages("img2")[1] });
    }

    [Test]
    public void TemperatureGetsAPlusUnlessNegative()
    {
        Refresh(Steps("temperature", "-5", "0", "7", "-1"));
        CollectionAssert.AreEqual(new string[] { "-5 °C", "+0 °C", "+7 °C", "-1 °C" }, Pages("temperature"));
    }

    [Test]
    public void NightIsBeforeTenOClock()
    {
        // 09:00 is still night and 10:00 already day.
        Refresh(Steps("HHii", "00:00", "09:00", "10:00", "21:00"));
        CollectionAssert.AreEqual(new string[] { Skin + "2n.png", Skin + "2n.png", Skin + "2d.png", Skin + "2d.png" }, Pages("img1"));
        CollectionAssert.AreEqual(new string[] { "Ночь", "Ночь", "День", "День" }, Pages("dn"));
    }

    [Test]
    public void WeekdayAndMonthNames()
    {
        // Months come without a leading zero, as in Step's datetime, while the output pads days to
        // two digits.
        Refresh(Steps("datetime", "2026-1-05 15:00", "2026-2-10 15:00", "2013-8-07 15:00", "2026-12-10 15:00"));
        CollectionAssert.AreEqual(new string[] { "Понедельник", "Вторник", "Среда", "Четверг" }, Pages("day"));
        CollectionAssert.AreEqual(new string[] { "05 января", "10 февраля", "07 августа", "10 декабря" }, Pages("datetime"));
    }
}
