/*
 * Runs the main form through whole calls on the simulated phone. Each test writes rules.dat,
 * starts the form and sets its controls. It then rings, answers or hangs up through Device and
 * checks the device log, the records tree and the written files. xUnit builds a new CallTests for
 * every test, so Clean runs before each one.
 */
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
    public class CallTests
    {
        public CallTests() { Clean(); }

        /// <summary>
        /// The rules text must be on disk before Start. DelayBar 0 answers at once, and RecordBar 1
        /// gives the one-second recording the first test expects.
        /// </summary>
        static MainForm Answering(string rules = "Family|1=Ann|0^")
        {
            System.IO.File.WriteAllText(App.File("rules.dat"), rules);
            MainForm f = Start();
            Get<TrackBar>(f, "DelayBar").Value = 0;
            Get<TrackBar>(f, "RecordBar").Value = 1;
            return f;
        }

        static TreeNodeCollection Records(MainForm f) { return Get<TreeView>(f, "treeView").Nodes; }

        static TreeView Rules(MainForm f) { return Get<TreeView>(f, "GView"); }

        /// <summary>Rings, and waits until the answered call has ended and is logged.</summary>
        static void Answered(MainForm f, string number, string name)
        {
            // The log keeps earlier calls' lines, so the count before ringing is the baseline. The
            // call is over once one more notification appears, since the notification is the last
            // line of a call.
            int before = Log().Count(l => l.StartsWith("notification"));
            Device.Ring(number, name);
            Assert.True(Until(() => Log().Count(l => l.StartsWith("notification")) > before));
        }

        static void Template(MainForm f, string text)
        {
            // Overwrites, so giving the same name a greeting twice does not throw.
            System.IO.File.Copy(App.File("templates/beep.wav"), Wav(f, "templates", text), true);
        }

        [Fact]
        public void AutoAnswerGreetsRecordsAndNotifies()
        {
            MainForm f = Answering();
            Template(f, "Ann");
            Answered(f, "5550100", "Ann");
            TreeNode entry = Records(f)[0];
            Assert.Equal("Ann: 0m. 1s.", entry.Text);
            // An entry's children are phone, Play!, date and length. The date text is also the
            // recording's file name.
            Assert.Equal(new[] { "Phone #: 5550100", "Play!", entry.Nodes[2].Text, "Length: 0m 1s" }, entry.Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.StartsWith("Date: ", entry.Nodes[2].Text);
            string recording = Wav(f, "records", entry.Nodes[2].Text);
            // Each line is cut at its first " (" so durations and volumes drop out. The order
            // shows the speaker going on before the greeting, the beep after it, and the speaker
            // off only after the call ends.
            Assert.Equal(new[] { "ringing: 5550100 Ann", "call answered", "speaker on", "playing " + Wav(f, "templates", "Ann"),
                "playing " + App.Dir + "\\templates\\beep.wav", "recording", "call ended", "speaker off", "saved " + recording,
                "notification: You have 1 voice message(s)." }, Log().Select(l => l.Split(new[] { " (" }, 2, 0)[0]));
            // A PCM WAV header is 44 bytes, so a longer file holds samples.
            Assert.True(new FileInfo(recording).Length > 44);
            foreach (string name in new[] { "records.dat", "rules.dat", "iSecretary.cfg", "events.dat" })
                Assert.True(System.IO.File.Exists(App.File(name)), name);
            Assert.Contains("Ann: 0m. 1s.|Phone #: 5550100", System.IO.File.ReadAllText(App.File("records.dat")));
            f.Dispose();
        }

        [Fact]
        public void NotificationViewShowsRecordsAndCancelHides()
        {
            MainForm f = Answering();
            Answered(f, "5550100", "Ann");
            Answered(f, "5550100", "Ann");
            Assert.Contains("notification: You have 2 voice message(s).", Log());
            // Each showing of the bubble opens a new window, so the current one is the last open
            // form titled iSecretary other than the main form.
            Form bubble = Application.OpenForms.Cast<Form>().Last(w => w != f && w.Text == "iSecretary");
            // Hiding the form and moving to tab 2 lets View be seen to show the form, return it to
            // tab 0, clear the count and hide the bubble.
            f.Hide();
            Get<TabControl>(f, "tabControl1").SelectedIndex = 2;
            bubble.Controls.OfType<Button>().Single(b => b.Text == "View").PerformClick();
            Assert.Equal(0u, Get<uint>(f, "new_messages"));
            Assert.True(f.Visible);
            Assert.Equal(0, Get<TabControl>(f, "tabControl1").SelectedIndex);
            Assert.False(Get<Microsoft.WindowsCE.Forms.Notification>(f, "notification").Visible);
            Answered(f, "5550100", "Ann");
            bubble = Application.OpenForms.Cast<Form>().Last(w => w != f && w.Text == "iSecretary");
            // Cancel only hides the bubble, so the third call stays counted as one new message.
            bubble.Controls.OfType<Button>().Single(b => b.Text == "Cancel").PerformClick();
            Assert.False(Get<Microsoft.WindowsCE.Forms.Notification>(f, "notification").Visible);
            Assert.Equal(1u, Get<uint>(f, "new_messages"));
            f.Dispose();
        }

        static void Rejected(MainForm f, string number, string name)
        {
            Device.Ring(number, name);
            // A rejected call shows as the phone going back to idle within 3 s, with no record
            // added.
            Assert.True(Until(() => Device.State == PhoneState.Idle, 3000));
            Assert.Equal(0, Records(f).Count);
        }

        [Fact]
        public void HangUpRulesRejectTheCall()
        {
            MainForm f = Answering("Family|1=Ann|4^Work|4=Bob|0^");
            Rejected(f, "5550100", "Ann");
            // Turning auto answer off shows that hang-up rules still apply; the next click turns
            // it back on.
            Click(f, "menuItem1_Click");
            Rejected(f, "5550101", "Bob");
            Click(f, "menuItem1_Click");
            // Carl appears in no named rule and is rejected once Nodes[0].Nodes[1] shows image 4.
            // With that node set back, image 4 on Nodes[0].Nodes[0] rejects the call with no
            // caller ID.
            Rules(f).Nodes[0].Nodes[1].ImageIndex = 4;
            Rejected(f, "5550102", "Carl");
            Rules(f).Nodes[0].Nodes[1].ImageIndex = 0;
            Rules(f).Nodes[0].Nodes[0].ImageIndex = 4;
            Rejected(f, null, null);
            Assert.DoesNotContain("call answered", Log());
            f.Dispose();
        }

        [Fact]
        public void IgnoreRulesLeaveTheCallRinging()
        {
            MainForm f = Answering("Family|1=Ann|5^");
            Device.Ring("5550100", "Ann");
            // HangUp is needed before the next ring because Ring does nothing unless the phone is
            // idle.
            Pump(1000);
            Assert.Equal(PhoneState.Ringing, Device.State);
            Device.HangUp();
            Rules(f).Nodes[0].Nodes[1].ImageIndex = 5;
            Device.Ring("5550102", "Carl");
            Pump(1000);
            Assert.Equal(PhoneState.Ringing, Device.State);
            Assert.Equal(0, Records(f).Count);
            f.Dispose();
        }

        [Fact]
        public void FirstMenuItemTurnsAutoAnswerOffAndOn()
        {
            MainForm f = Answering();
            System.Drawing.Icon icon = f.Icon;
            // The off state also swaps the form icon, and turning auto answer on again restores
            // the very same Icon object.
            Click(f, "menuItem1_Click");
            Assert.Equal("On", Get<MenuItem>(f, "menuItem1").Text);
            Assert.NotSame(icon, f.Icon);
            Device.Ring("5550100", "Ann");
            Pump(1000);
            Assert.Equal(PhoneState.Ringing, Device.State);
            Assert.Equal(0, Records(f).Count);
            Device.HangUp();
            Click(f, "menuItem1_Click");
            Assert.Equal("Off", Get<MenuItem>(f, "menuItem1").Text);
            Assert.Same(icon, f.Icon);
            Answered(f, "5550100", "Ann");
            Assert.Equal(1, Records(f).Count);
            f.Dispose();
        }

        [Fact]
        public void CallAnsweredByHandPlaysTheBackgroundUntilHangup()
        {
            MainForm f = Answering();
            // With a 1 s delay, the answer by hand at 300 ms comes first, so no record is made.
            // Ann's background must then play at least twice before the hang-up at 1700 ms.
            Get<TrackBar>(f, "DelayBar").Value = 1;
            System.IO.File.Copy(App.File("templates/beep.wav"), Wav(f, "backgrounds", "Ann"));
            Later(300, Device.Answer);
            Later(1700, Device.HangUp);
            Device.Ring("5550100", "Ann");
            Assert.True(Until(() => Log().Contains("call ended")));
            Pump(300);
            Assert.True(Log().Count(l => l.StartsWith("playing " + Wav(f, "backgrounds", "Ann"))) >= 2);
            Assert.Equal(0, Records(f).Count);
            Click(f, "menuItem1_Click");
            // With auto answer off and no caller name, the background named by the number is
            // played. The value from skips the first call's lines.
            System.IO.File.Copy(App.File("templates/beep.wav"), Wav(f, "backgrounds", "5550101"));
            int from = Log().Length;
            Later(300, Device.Answer);
            Later(1000, Device.HangUp);
            Device.Ring("5550101", null);
            Assert.True(Until(() => Log().Skip(from).Contains("call ended")));
            Pump(300);
            Assert.StartsWith("playing " + Wav(f, "backgrounds", "5550101"), Log().Skip(from).First(l => l.StartsWith("playing")));
            f.Dispose();
        }

        [Fact]
        public void AutoAnswerTurnedOffDuringTheRecordingStillEndsAndSavesIt()
        {
            MainForm f = Answering();
            Get<TrackBar>(f, "RecordBar").Value = 5;
            Device.Ring("5550100", "Ann");
            // Auto answer is turned off only once recording has started. The hang-up must still
            // save the recording, stop timer and leave a full four-child record.
            Assert.True(Until(() => Log().Contains("recording")));
            Click(f, "menuItem1_Click");
            Device.HangUp();
            Assert.True(Until(() => Log().Any(l => l.StartsWith("saved "))));
            Assert.False(Get<Timer>(f, "timer").Enabled);
            Assert.Equal(4, Records(f)[0].Nodes.Count);
            f.Dispose();
        }

        [Fact]
        public void CallerWhoHangsUpDuringTheDelayIsNotLogged()
        {
            MainForm f = Answering();
            Get<TrackBar>(f, "DelayBar").Value = 1;
            // The caller hangs up at 300 ms, inside the 1 s delay, so nothing is answered or
            // logged.
            Later(300, Device.HangUp);
            Device.Ring("5550100", "Ann");
            Pump(1500);
            Assert.Equal(0, Records(f).Count);
            Assert.DoesNotContain("call answered", Log());
            f.Dispose();
        }

        [Fact]
        public void SmsTimerRunsAgainAfterAnAnsweredAndAnAbandonedCall()
        {
            MainForm f = Answering();
            Answered(f, "5550100", "Ann");
            Assert.True(Get<Timer>(f, "SmsTimer").Enabled);
            Get<TrackBar>(f, "DelayBar").Value = 1;
            Later(300, Device.HangUp);
            Device.Ring("5550199", "Zed");
            Pump(1500);
            Assert.True(Get<Timer>(f, "SmsTimer").Enabled);
            f.Dispose();
        }

        [Fact]
        public void GreetingIsRecordedAndPlayed()
        {
            MainForm f = Answering();
            Rules(f).SelectedNode = Rules(f).Nodes[1];
            // button1 starts recording the Family greeting, and button3 stops it about 300 ms
            // later. The 250 to 1000 ms range allows for timing slack.
            Click(f, "button1_Click");
            System.Threading.Thread.Sleep(300);
            Click(f, "button3_Click");
            string greeting = Wav(f, "templates", "Family");
            using (WaveFileReader wav = new WaveFileReader(greeting)) Assert.InRange(wav.TotalTime.TotalMilliseconds, 250, 1000);
            Click(f, "button2_Click");
            Assert.StartsWith("playing " + greeting, Log().Last());
            f.Dispose();
        }

        [Fact]
        public void GreetingIsLookedUpByNameNumberGroupThenSystem()
        {
            MainForm f = Answering();
            // Every greeting exists at first, and each pass deletes the one just heard. Calls from
            // Ann at 5550100 therefore fall to name, number, Family and System in turn. Log line
            // from + 3 is the greeting, after ringing, answer and speaker on.
            foreach (string text in new[] { "Ann", "5550100", "Family", "System" }) Template(f, text);
            foreach (string text in new[] { "Ann", "5550100", "Family", "System" })
            {
                int from = Log().Length;
                Answered(f, "5550100", "Ann");
                string greeting = Wav(f, "templates", text);
                Assert.StartsWith("playing " + greeting, Log()[from + 3]);
                System.IO.File.Delete(greeting);
            }
            f.Dispose();
        }

        [Fact]
        public void RecordingFormatFollowsTheComboBox()
        {
            MainForm f = Answering();
            Get<CheckBox>(f, "PerfectWave").Checked = true;
            Rules(f).SelectedNode = Rules(f).Nodes[1];
            // Index i follows the SoundFormats order: below 6 is mono, i % 6 below 3 is 16-bit,
            // and i % 3 picks 11025, 22050 or 44100. So i = 10 expects stereo, 8-bit, 22050 Hz.
            for (int i = 0; i < 12; i++)
            {
                Get<ComboBox>(f, "comboBox1").SelectedIndex = i;
                Click(f, "button1_Click");
                Click(f, "button3_Click");
                using (WaveFileReader wav = new WaveFileReader(Wav(f, "templates", "Family")))
                {
                    Assert.Equal(i < 6 ? 1 : 2, wav.WaveFormat.Channels);
                    Assert.Equal(i % 6 < 3 ? 16 : 8, wav.WaveFormat.BitsPerSample);
                    Assert.Equal(new[] { 11025, 22050, 44100 }[i % 3], wav.WaveFormat.SampleRate);
                }
                System.IO.File.Delete(Wav(f, "templates", "Family"));
            }
            f.Dispose();
        }

        [Theory]
        [InlineData(true, true, false, "speaker on|playing|recording|call ended|speaker off")]
        [InlineData(false, true, true, "speaker on|playing|speaker off|microphone muted|recording|call ended")]
        [InlineData(true, false, false, "playing|recording|speaker on|call ended|speaker off")]
        public void SpeakerAndMicrophoneOptions(bool speakerIn, bool speakerOut, bool micOff, string expected)
        {
            MainForm f = Answering();
            Get<CheckBox>(f, "Speak").Checked = speakerIn;
            Get<CheckBox>(f, "speakout").Checked = speakerOut;
            Get<CheckBox>(f, "Mic").Checked = micOff;
            Answered(f, "5550100", "Ann");
            // Ringing, answer, saved and notification lines are dropped and playing lines are
            // shortened, leaving only the order of the speaker, microphone, greeting and recording
            // steps.
            Assert.Equal(expected, string.Join("|", Log().Where(l => !l.StartsWith("ringing") && !l.StartsWith("call answered")
                && !l.StartsWith("saved") && !l.StartsWith("notification")).Select(l => l.Split(' ')[0] == "playing" ? "playing" : l)));
            // Whatever the options, the call must end with the microphone unmuted and the speaker
            // off.
            Assert.False(Device.MicMuted || Device.SpeakerOn);
            f.Dispose();
        }
    }
}
