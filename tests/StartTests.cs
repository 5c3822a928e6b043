/*
 * Checks what the main form reads at start and writes at exit: records, rules, the .cfg settings,
 * events, lang.txt and the device contact list. WriteState seeds a full, well-formed set. Rules
 * and Records flatten the two trees into text, with image indexes for rules, so loaded and
 * reloaded state compare as single strings. Other tests check that malformed entries are dropped
 * and that exit writes every file the next start reads.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DeviceApplication3;
using Xunit;
using static Tests.App;

namespace Tests
{
    public class StartTests
    {
        public StartTests() { Clean(); }

        static void WriteState()
        {
            System.IO.File.WriteAllText(App.File("records.dat"),
                "Ann: 0m. 5s.|Phone #: 5550100|Play!|Date: 1/2/2026 10:00:00|Length: 0m 5s=Bob|Phone #: 5550101|Play!|Date: 1/3/2026 11:00:00=");
            System.IO.File.WriteAllText(App.File("rules.dat"), "Family|0=Ann|4=Bob|5^Work|5=Carl|0^");
            // The first nine values are read as RecordBar, DelayBar, Speak, Mic, spv, speakout,
            // comboBox1, PerfectWave and MegaBuffer. The last two match the indexes 4 and 5 that
            // the System defaults show after start, although rules.dat has no System entry.
            System.IO.File.WriteAllLines(App.File("iSecretary.cfg"),
                new[] { "30", "5", "False", "True", "1000", "False", "3", "True", "True", "False", "4", "5" });
            // Six lines per event: seconds, name, phone, SMS text, voice file and sent flag.
            // 172800 seconds is two days, so Bob's event falls two days past the Unix epoch.
            System.IO.File.WriteAllLines(App.File("events.dat"),
                new[] { "86400", "Ann", "5550100", "Hello", "", "False", "172800", "Bob", "5550101", "", "/tmp/v.wav", "True" });
            Directory.CreateDirectory(App.File("device"));
            System.IO.File.WriteAllLines(App.File("device/contacts.txt"), new[] { "Ann", "Bob" });
        }

        static string Rules(MainForm f)
        {
            return string.Join(" ", Get<TreeView>(f, "GView").Nodes.Cast<TreeNode>().Select(g =>
                g.Text + "|" + g.ImageIndex + "(" + string.Join(",", g.Nodes.Cast<TreeNode>().Select(m => m.Text + "|" + m.ImageIndex)) + ")"));
        }

        static string Records(MainForm f)
        {
            return string.Join(" ", Get<TreeView>(f, "treeView").Nodes.Cast<TreeNode>().Select(r =>
                r.Text + "(" + string.Join(",", r.Nodes.Cast<TreeNode>().Select(c => c.Text)) + ")"));
        }

        [Fact]
        public void StartReadsTheSavedState()
        {
            WriteState();
            MainForm f = Start();
            Assert.Equal("Ann: 0m. 5s.(Phone #: 5550100,Play!,Date: 1/2/2026 10:00:00,Length: 0m 5s) Bob(Phone #: 5550101,Play!,Date: 1/3/2026 11:00:00)", Records(f));
            // System|1 is put in front of the groups read from the file.
            Assert.Equal("System|1(Other w/o Caller ID|4,Other w/o rules|5) Family|0(Ann|4,Bob|5) Work|5(Carl|0)", Rules(f));
            Assert.Equal(30, Get<TrackBar>(f, "RecordBar").Value);
            Assert.Equal(5, Get<TrackBar>(f, "DelayBar").Value);
            Assert.False(Get<CheckBox>(f, "Speak").Checked);
            Assert.True(Get<CheckBox>(f, "Mic").Checked);
            Assert.Equal(1000, Get<TrackBar>(f, "spv").Value);
            Assert.False(Get<CheckBox>(f, "speakout").Checked);
            Assert.Equal(3, Get<ComboBox>(f, "comboBox1").SelectedIndex);
            Assert.True(Get<CheckBox>(f, "PerfectWave").Checked);
            Assert.True(Get<CheckBox>(f, "MegaBuffer").Checked);
            Assert.Equal(new object[] { "Ann", "Bob" }, Get<ComboBox>(f, "Contacts").Items.Cast<object>());
            Assert.Equal(2, MainForm.Eventss.Count);
            MainForm.Event b = MainForm.Eventss[1];
            Assert.Equal(new DateTime(1970, 1, 3), b.Date);
            Assert.Equal("Bob|5550101||/tmp/v.wav|True", b.name + "|" + b.phone + "|" + b.smstext + "|" + b.voicemessage + "|" + b.sent);
            foreach (string dir in new[] { "templates", "records", "backgrounds" }) Assert.True(Directory.Exists(App.File(dir)));
            f.Dispose();
        }

        [Fact]
        public void MalformedFilesAreDropped()
        {
            // Ann lacks fields and Bob has none, so both records are dropped.
            System.IO.File.WriteAllText(App.File("records.dat"), "Ann|Phone #: 1=Bob=");
            // The image index "x" is not a number, which drops the whole Family group. The
            // defaults then keep index -1.
            System.IO.File.WriteAllText(App.File("rules.dat"), "Family|x=Ann|4^");
            // The second event stops after its name, so only Ann's complete six-line event loads.
            System.IO.File.WriteAllLines(App.File("events.dat"), new[] { "86400", "Ann", "5550100", "Hello", "", "False", "172800", "Bob" });
            MainForm f = Start();
            Assert.Equal("", Records(f));
            Assert.Equal("System|1(Other w/o Caller ID|-1,Other w/o rules|-1)", Rules(f));
            Assert.Equal("Ann", MainForm.Eventss.Single().name);
            // The tray icon shows that startup finished despite the bad files.
            Assert.True(Get<NotifyIcon>(Get<object>(f, "Ni"), "trayIcon").Visible);
            f.Dispose();
        }

        [Fact]
        public void ExitSavesAndTheNextStartReadsItBack()
        {
            WriteState();
            MainForm f = Start();
            Get<TrackBar>(f, "DelayBar").Value = 7;
            // Dan is added straight to the Work node, so saving must write the live tree rather
            // than the loaded file.
            Get<TreeView>(f, "GView").Nodes[2].Nodes.Add("Dan");
            string rules = Rules(f), records = Records(f);
            f.Close();
            // Close only hides the form; menuItem11 is what disposes it after the files are
            // written.
            Assert.False(f.Visible || f.IsDisposed);
            Click(f, "menuItem11_Click");
            Assert.True(f.IsDisposed);
            foreach (string name in new[] { "records.dat", "rules.dat", "iSecretary.cfg", "events.dat" })
                Assert.True(System.IO.File.Exists(App.File(name)), name);
            // Eventss is static, so it is cleared here to make the count of 2 come from
            // events.dat.
            MainForm.Eventss.Clear();
            MainForm g = Start();
            Assert.Equal(rules, Rules(g));
            Assert.Equal(records, Records(g));
            Assert.Equal(7, Get<TrackBar>(g, "DelayBar").Value);
            Assert.Equal(2, MainForm.Eventss.Count);
            f.Dispose();
            g.Dispose();
        }

        [Fact]
        public void LangFileTranslatesAllButTheAboutLabels()
        {
            System.IO.File.WriteAllLines(App.File("lang.txt"), new[] {
                "Off=Aus", "Menu=Menü", "Exit=Ende", "Records=Anrufe", "About=Über", "Record=Aufnehmen",
                "Call=Anrufen", "Up=Hoch", "Phone #: =Nummer: ", "iSecretary v4.6=X" });
            MainForm f = Start();
            Assert.Equal("Aus", Get<MenuItem>(f, "menuItem1").Text);
            Assert.Equal("Menü", Get<MenuItem>(f, "menuItem2").Text);
            Assert.Equal("Ende", Get<MenuItem>(f, "menuItem11").Text);
            Assert.Equal("Anrufen", Get<MenuItem>(f, "menuItem26").Text);
            Assert.Equal("Hoch", Get<MenuItem>(f, "menuItem16").Text);
            Assert.Equal("Anrufe", Get<TabPage>(f, "tabPage1").Text);
            Assert.Equal("Über", Get<TabPage>(f, "tabPage3").Text);
            Assert.Equal("Aufnehmen", Get<Button>(f, "button1").Text);
            // label1 keeps its text even though lang.txt maps it to "X".
            Assert.Equal("iSecretary v4.6", Get<Label>(f, "label1").Text);
            Assert.Equal("Nummer: ", new iSecretary.multil().Find("Phone #: "));
            f.Dispose();
        }
    }
}
