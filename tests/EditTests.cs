/*
 * Drives the main form's editing features through its named controls and handler methods. Each
 * test seeds data files before the form starts and then checks the tree text, the logged device
 * actions and the files on disk. Select moves to the tab at index 1 and walks the rules tree by
 * '>'-separated node texts. Tree flattens that tree into "Group(member,member)" text, so a whole
 * layout is checked as one string. Second writes a one-second silent WAV for the handlers that
 * play or copy recordings.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DeviceApplication3;
using NAudio.Wave;
using Stubs;
using Xunit;
using static Tests.App;

namespace Tests
{
    public class EditTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so Clean runs before each one.
        /// </summary>
        public EditTests() { Clean(); }

        static TreeView Rules(MainForm f) { return Get<TreeView>(f, "GView"); }

        static string Tree(TreeView tree)
        {
            // Goes only one level deep and joins groups with spaces. For example, Family holding
            // Ann and Bob gives "Family(Ann,Bob)", and a group with no members gives "Club()".
            return string.Join(" ", tree.Nodes.Cast<TreeNode>().Select(g => g.Text + "(" + string.Join(",", g.Nodes.Cast<TreeNode>().Select(m => m.Text)) + ")"));
        }

        static void Select(MainForm f, string path)
        {
            Get<TabControl>(f, "tabControl1").SelectedIndex = 1;
            TreeNodeCollection nodes = Rules(f).Nodes;
            TreeNode node = null;
            // Matches node Text exactly, one segment per level, so "Family>Bob" finds group Family
            // and then its child Bob. A missing segment throws with the whole tree text in the
            // message.
            foreach (string text in path.Split('>')) nodes = (node = nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == text) ?? throw new Exception(path + " in " + Tree(Rules(f)))).Nodes;
            // Only the last matched node is selected, never the groups passed on the way.
            Rules(f).SelectedNode = node;
        }

        static void Second(string file)
        {
            // At 8000 Hz, 16-bit mono, one second is 16000 bytes, so 16000 zero bytes give one
            // second of silence. The using block disposes the writer, which finalizes the WAV
            // header before the app reads the file.
            using (WaveFileWriter w = new WaveFileWriter(file, new WaveFormat(8000, 16, 1))) w.Write(new byte[16000], 0, 16000);
        }

        [Fact]
        public void RecordsPlayStopCallDeleteAndClearAll()
        {
            // Records are separated by '=' and fields by '|', with the name first; only Ann has a
            // Length line.
            System.IO.File.WriteAllText(App.File("records.dat"),
                "Ann|Phone #: 5550100|Play!|Date: 1|Length: 0m 1s=Bob|Phone #: 5550101|Play!|Date: 2=Carl|Phone #: 5550102|Play!|Date: 3=");
            MainForm f = Start();
            TreeView records = Get<TreeView>(f, "treeView");
            // Each record's WAV is named from its "Date: n" child, so every record gets one second
            // of audio.
            foreach (string date in new[] { "Date: 1", "Date: 2", "Date: 3" }) Second(Wav(f, "records", date));
            // Selecting Ann's second child, the "Play!" node, is enough to start playback, as the
            // log check shows.
            records.SelectedNode = records.Nodes[0].Nodes[1];
            Assert.StartsWith("playing " + Wav(f, "records", "Date: 1"), Log().Last());
            Click(f, "menuItem23_Click");
            Assert.Equal("sound stopped", Log().Last());
            // Bob's first child is his phone line, and the call handler dials the number taken
            // from it.
            records.SelectedNode = records.Nodes[1].Nodes[0];
            Click(f, "menuItem26_Click");
            Assert.Contains("calling 5550101", Log());
            // Hanging up on the stub returns the device to idle before the later steps.
            Device.HangUp();
            // With a child selected, delete removes the parent record, here Ann, together with her
            // WAV. The second click, with nothing selected, must leave Bob and Carl in place.
            records.SelectedNode = records.Nodes[0].Nodes[2];
            Click(f, "menuItem5_Click");
            records.SelectedNode = null;
            Click(f, "menuItem5_Click");
            Assert.Equal("Bob,Carl", string.Join(",", records.Nodes.Cast<TreeNode>().Select(n => n.Text)));
            Assert.False(System.IO.File.Exists(Wav(f, "records", "Date: 1")));
            // menuItem4 clears every record and empties the records folder.
            Click(f, "menuItem4_Click");
            Assert.Empty(records.Nodes);
            Assert.Empty(Directory.GetFiles(App.File("records")));
            f.Dispose();
        }

        [Fact]
        public void GroupsAndMembersAreAddedMovedAndDeleted()
        {
            // The format is group|image followed by =member|image pairs, with '^' ending the
            // group; here Family gets 1, Ann 5 and Bob 4.
            System.IO.File.WriteAllText(App.File("rules.dat"), "Family|1=Ann|5=Bob|4^");
            MainForm f = Start();
            TextBox group = Get<TextBox>(f, "Groups");
            ComboBox contact = Get<ComboBox>(f, "Contacts");
            group.Text = "Work";
            Select(f, "Family");
            // The final tree shows where new groups go: Work, added with Family selected, lands
            // before Family, while Club, added with System selected, is appended last.
            Click(f, "button6_Click");
            group.Text = "Club";
            Select(f, "System");
            Click(f, "button6_Click");
            contact.Text = "Carl";
            // Carl is tried on System and then on one of its defaults, and only the click on Work
            // takes him. Dan, added with Bob selected, goes in before Bob.
            Click(f, "button7_Click");
            Select(f, "System>Other w/o rules");
            Click(f, "button7_Click");
            Select(f, "Work");
            Click(f, "button7_Click");
            contact.Text = "Dan";
            Select(f, "Family>Bob");
            Click(f, "button7_Click");
            Assert.Equal("System(Other w/o Caller ID,Other w/o rules) Work(Carl) Family(Ann,Dan,Bob) Club()", Tree(Rules(f)));
            Select(f, "Family>Bob");
            Click(f, "menuItem16_Click");
            // Moving keeps the moved node selected, so the second Up click moves Bob again, giving
            // Bob,Ann,Dan. Ann is then moved down past Dan.
            Assert.Equal("Bob", Rules(f).SelectedNode.Text);
            Click(f, "menuItem16_Click");
            Select(f, "Family>Ann");
            Click(f, "menuItem15_Click");
            Assert.Equal("System(Other w/o Caller ID,Other w/o rules) Work(Carl) Family(Bob,Dan,Ann) Club()", Tree(Rules(f)));
            // Image indexes travel with their nodes: Bob keeps 4, Ann keeps 5, and Dan, a new
            // member, has 0.
            Assert.Equal(new[] { 4, 0, 5 }, Rules(f).Nodes[2].Nodes.Cast<TreeNode>().Select(n => n.ImageIndex));
            foreach (string text in new[] { "Bob", "Ann", "Family", "System" }) System.IO.File.Copy(App.File("templates/beep.wav"), Wav(f, "templates", text));
            Select(f, "Family>Bob");
            Click(f, "menuItem13_Click");
            Assert.False(System.IO.File.Exists(Wav(f, "templates", "Bob")));
            // Delete on System and on its default member leaves both in place. Deleting Family
            // removes the group and Ann's template WAV.
            foreach (string path in new[] { "System", "System>Other w/o rules", "Family" })
            {
                Select(f, path);
                Click(f, "menuItem13_Click");
            }
            Assert.Equal("System(Other w/o Caller ID,Other w/o rules) Work(Carl) Club()", Tree(Rules(f)));
            Assert.False(System.IO.File.Exists(Wav(f, "templates", "Ann")));
            Select(f, "System");
            Click(f, "menuItem3_Click");
            // OrderBy on n != "beep.wav" sorts false before true, so beep.wav comes first and the
            // order is fixed. Family's WAV outlived its group, while System's file is gone.
            Assert.Equal(new[] { "beep.wav", Path.GetFileName(Wav(f, "templates", "Family")) }, Directory.GetFiles(App.File("templates")).Select(Path.GetFileName).OrderBy(n => n != "beep.wav"));
            // menuItem14 removes every user group but keeps the System defaults together with the
            // image indexes set here.
            Rules(f).Nodes[0].Nodes[0].ImageIndex = 4;
            Rules(f).Nodes[0].Nodes[1].ImageIndex = 5;
            Click(f, "menuItem14_Click");
            Assert.Equal("System(Other w/o Caller ID,Other w/o rules)", Tree(Rules(f)));
            Assert.Equal(new[] { 4, 5 }, Rules(f).Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.ImageIndex));
            f.Dispose();
        }

        [Fact]
        public void ContextMenuStatesAreFollowedByCalls()
        {
            System.IO.File.WriteAllText(App.File("rules.dat"), "Family|1=Ann|0^");
            MainForm f = Start();
            // DelayBar is set to 0 so that the waits below do not have to cover an answer delay.
            Get<TrackBar>(f, "DelayBar").Value = 0;
            Select(f, "Family>Ann");
            // menuItem21 makes Ann's ring end, and the device goes back to Idle.
            Click(f, "menuItem21_Click");
            Device.Ring("5550100", "Ann");
            Assert.True(Until(() => Device.State == PhoneState.Idle));
            // After menuItem20 the call is still Ringing after 800 ms of pumped messages, so the
            // stub is hung up by hand.
            Click(f, "menuItem20_Click");
            Device.Ring("5550100", "Ann");
            Pump(800);
            Assert.Equal(PhoneState.Ringing, Device.State);
            Device.HangUp();
            // After menuItem22 the form answers, and the device reaches Talking.
            Click(f, "menuItem22_Click");
            Device.Ring("5550100", "Ann");
            Assert.True(Until(() => Device.State == PhoneState.Talking));
            Device.HangUp();
            bool shown = false;
            ContextMenu menu = Get<ContextMenu>(f, "RulesContext");
            // Enter in the rules tree must pop up RulesContext. The Popup handler records the
            // popup and, through BeginInvoke, queues Deactivate on the menu's tracker so the
            // synchronous key call can return.
            menu.Popup += delegate { shown = true; f.BeginInvoke(new Action(() => Call(Get<object>(menu, "tracker"), "Deactivate"))); };
            Call(f, "GView_KeyDown", null, new KeyEventArgs(Keys.Enter));
            Assert.True(shown);
            f.Dispose();
        }

        [Fact]
        public void BackgroundsAndGreetingsComeFromWavFiles()
        {
            System.IO.File.WriteAllText(App.File("rules.dat"), "Family|1=Ann|0^");
            MainForm f = Start();
            OpenFileDialog dialog = Get<OpenFileDialog>(f, "openFileDialog");
            string wav = App.File("device/pick.wav");
            Second(wav);
            Select(f, "Family>Ann");
            // The dialog's FileName is preset to the one-second WAV written just above.
            dialog.FileName = wav;
            Dismiss(() => Click(f, "menuItem8_Click"), true);
            Dismiss(() => Click(f, "menuItem8_Click"), true);
            // After two accepted prompts, Ann has a background WAV.
            Assert.True(System.IO.File.Exists(Wav(f, "backgrounds", "Ann")));
            Click(f, "menuItem6_Click");
            // After menuItem6, dismissing the same handler without true removes Ann's background.
            Dismiss(() => Click(f, "menuItem8_Click"));
            Assert.False(System.IO.File.Exists(Wav(f, "backgrounds", "Ann")));
            // A dismissed greeting prompt writes nothing. Accepting twice copies the picked file,
            // which the byte-length check confirms.
            Dismiss(() => Click(f, "menuItem24_Click"));
            Assert.False(System.IO.File.Exists(Wav(f, "templates", "Ann")));
            Dismiss(() => Click(f, "menuItem24_Click"), true);
            Dismiss(() => Click(f, "menuItem24_Click"), true);
            Assert.Equal(new FileInfo(wav).Length, new FileInfo(Wav(f, "templates", "Ann")).Length);
            // With nothing selected, both handlers must run through without throwing.
            Rules(f).SelectedNode = null;
            Dismiss(() => Click(f, "menuItem8_Click"), true);
            Click(f, "menuItem6_Click");
            f.Dispose();
        }

        [Fact]
        public void RecordButtonsAreDisabledOnSystemDefaultsAlsoTranslated()
        {
            // Each line maps a source text to its translation, so the System group and both
            // defaults show translated names.
            System.IO.File.WriteAllLines(App.File("lang.txt"), new[] { "System=Systém", "Other w/o rules=Ostatní", "Other w/o Caller ID=Skryté" });
            MainForm f = Start();
            foreach (string path in new[] { "Systém>Ostatní", "Systém", "Systém>Skryté" })
            {
                Select(f, path);
                bool enabled = path == "Systém";
                // The three record buttons are enabled on the System group itself but disabled on
                // either default member.
                Assert.Equal(new[] { enabled, enabled, enabled }, new[] { "button1", "button2", "button3" }.Select(b => Get<Button>(f, b).Enabled));
            }
            System.IO.File.Copy(App.File("templates/beep.wav"), Wav(f, "templates", "Systém"));
            // menuItem14 keeps the System group's template even under its translated name.
            Click(f, "menuItem14_Click");
            Assert.True(System.IO.File.Exists(Wav(f, "templates", "Systém")));
            f.Dispose();
        }

        [Fact]
        public void OptionsFollowTheSlidersAndComeBack()
        {
            MainForm f = Start();
            Get<TrackBar>(f, "DelayBar").Value = 9;
            Get<TrackBar>(f, "RecordBar").Value = 61;
            Assert.Equal("9s.", Get<Label>(f, "label5").Text);
            Assert.Equal("61s.", Get<Label>(f, "label6").Text);
            Get<TrackBar>(f, "spv").Value = 12;
            Get<ComboBox>(f, "comboBox1").SelectedIndex = 11;
            string[] boxes = { "Speak", "Mic", "speakout", "PerfectWave", "MegaBuffer", "hider" };
            // Each box is inverted from whatever its default was, so the round trip is checked
            // whatever the starting values.
            foreach (string box in boxes) Get<CheckBox>(f, box).Checked = !Get<CheckBox>(f, box).Checked;
            bool[] states = boxes.Select(b => Get<CheckBox>(f, b).Checked).ToArray();
            // menuItem11 is the exit path, which writes the settings that the second form reads.
            Click(f, "menuItem11_Click");
            MainForm g = new MainForm();
            // MainForm_Load is called directly on a second form, which must show the saved values.
            Call(g, "MainForm_Load", null, EventArgs.Empty);
            Assert.Equal(new[] { 9, 61, 12 }, new[] { "DelayBar", "RecordBar", "spv" }.Select(t => Get<TrackBar>(g, t).Value));
            Assert.Equal(11, Get<ComboBox>(g, "comboBox1").SelectedIndex);
            Assert.Equal(states, boxes.Select(b => Get<CheckBox>(g, b).Checked));
            g.Dispose();
        }

        [Fact]
        public void AutoStartUpCreatesAndDeletesTheShortcut()
        {
            MainForm f = Start();
            string link = App.File("device/StartUp/iSecretary.lnk");
            Assert.False(Get<CheckBox>(f, "checkBox1").Checked);
            Click(f, "checkBox1_Click");
            string target = "\"" + App.Dir + "\\iSecretary.exe\"";
            // The shortcut holds the quoted exe path prefixed by its length and '#'. A
            // 30-character quoted path would read "30#" followed by the path.
            Assert.Equal(target.Length + "#" + target, System.IO.File.ReadAllText(link));
            MainForm g = Start();
            // A form started while the shortcut exists shows the box checked. Clicking on the
            // first form then deletes the file.
            Assert.True(Get<CheckBox>(g, "checkBox1").Checked);
            Click(f, "checkBox1_Click");
            Assert.False(System.IO.File.Exists(link));
            f.Dispose();
            g.Dispose();
        }

        [Fact]
        public void CheckUpdatesShowsTheServersTextOrError()
        {
            string server = Path.GetFullPath(Path.Combine(App.Dir, "../../../../stubs/update-server.py"));
            // http_proxy points at the port the script listens on and is set before Start, so the
            // form's web request reaches the script.
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:18123");
            MainForm f = Start();
            Process p = Process.Start("python3", "\"" + server + "\" 18123");
            try
            {
                // Connects over TCP repeatedly until the script accepts a connection, with 5000
                // passed to Until as its limit.
                Until(() => { try { new System.Net.Sockets.TcpClient("127.0.0.1", 18123).Close(); return true; } catch { return false; } }, 5000);
                // ChangeExtension with null drops ".py", and Replace turns "update-server" into
                // "last.txt". The expected text is the current-version line, CRLF, then that
                // file's contents with trailing newlines trimmed.
                Assert.Equal("Current: iSecretary v4.6\r\n" + System.IO.File.ReadAllText(Path.ChangeExtension(server, null).Replace("update-server", "last.txt")).TrimEnd('\n'),
                    Dismiss(() => Click(f, "menuItem29_Click")));
            }
            finally { p.Kill(); p.WaitForExit(); }
            // Once the script is killed in finally, the same click shows "Error!".
            Assert.Equal("Error!", Dismiss(() => Click(f, "menuItem29_Click")));
            f.Dispose();
        }

        [Fact]
        public void HideAndHideOnStart()
        {
            MainForm f = Start();
            Click(f, "menuItem10_Click");
            Assert.False(f.Visible);
            Get<CheckBox>(f, "hider").Checked = true;
            // Checking hider and exiting saves it, so the next form stays hidden after 300 ms of
            // pumped messages.
            Click(f, "menuItem11_Click");
            MainForm g = Start();
            Pump(300);
            Assert.False(g.Visible);
            g.Show();
            // After Show, an Activated call must not hide the form again.
            Call(g, "MainForm_Activated", null, EventArgs.Empty);
            Assert.True(g.Visible);
            g.Dispose();
        }

        [Fact]
        public void RuleStatesOfMembersGroupsAndSystemDefaults()
        {
            System.IO.File.WriteAllText(App.File("rules.dat"), "Family|4=Ann|0^Work|0=Bob|5=Carl|4=Dan|0^");
            MainForm f = Start();
            // is_blacked is tested first, so a caller who is both blacked and ignored reads "hang
            // up".
            Func<string, string> state = s => (bool)Call(f, "is_blacked", s) ? "hang up" : (bool)Call(f, "is_ignored", s) ? "ignore" : "take up";
            f.GetType().GetField("CallerName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(f, "Eve");
            // Index 4 reads as "hang up" and 5 as "ignore". A member at 0 follows its group, so
            // Ann under Family|4 is hung up while Dan under Work|0 is taken up. Eve is in no
            // group.
            Assert.Equal("hang up|ignore|hang up|take up|take up", string.Join("|", new[] { "Ann", "Bob", "Carl", "Dan", "Eve" }.Select(state)));
            // Giving Other w/o rules 5 makes Eve ignored. Giving Other w/o Caller ID 4 hangs up
            // both "No number" and "No name".
            Rules(f).Nodes[0].Nodes[1].ImageIndex = 5;
            Rules(f).Nodes[0].Nodes[0].ImageIndex = 4;
            Assert.Equal("ignore|hang up|hang up", string.Join("|", new[] { "Eve", "No number", "No name" }.Select(state)));
            f.GetType().GetField("CallerName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(f, "Dan");
            // With CallerName set to Dan, a bare number is taken up.
            Assert.Equal("take up", state("5550100"));
            f.Dispose();
        }
    }
}
