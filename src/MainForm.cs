/*
 * Auto-answers incoming calls on a Windows Mobile phone, plays a greeting chosen per caller or per
 * group, records the caller, and lists each call in a Records tree. The contact-state handler
 * checks the caller against the rule tree through is_blacked and is_ignored, waits the set delay,
 * logs the call and sends key 0x72, marking the call in keybd_event_flag. The talk-state handler
 * then plays the greeting and a beep and starts recording; once talking stops, it saves the
 * recording and raises a notification. The rule tree, the Records tree, the option controls and
 * the static Eventss list are the shared state, written by SaveAll to four files beside the
 * executable and read back in MainForm_Load. Sound files are found by the MD5 hex of a caller
 * name, number, group name or call date under the templates, backgrounds and records folders, and
 * a one-minute timer sends due SMS texts and dials numbers to play stored voice files.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Text;
using OpenNETCF.Multimedia.Audio;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.WindowsCE.Forms;
using Microsoft.WindowsMobile.PocketOutlook;
using Microsoft.WindowsMobile.Status;
using System.IO;
using System.Security.Cryptography;
using Microsoft.WindowsMobile.Telephony;
using DeviceApplication3;
using iSecretary;
using PInvokeLibrary;

namespace DeviceApplication3
{
    /// <summary>
    /// Holds all of the program's behaviour: designer controls, phone-state subscriptions, rule
    /// checks, audio playback and recording, persistence and the SMS scheduler. The Thread.Sleep
    /// calls inside the phone handlers block the thread that raised the event for the length of
    /// each delay or sound.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Scheduled SMS and voice-message events, public and static so other forms can reach it.
        /// It is filled from events.dat in MainForm_Load, scanned by SmsTimer_Tick and written back
        /// by SaveAll.
        /// </summary>
        public static List<Event> Eventss = new List<Event>();
        /// <summary>
        /// One scheduled event: SmsTimer_Tick sends smstext as SMS to phone and, when voicemessage
        /// holds a path longer than one character, dials phone and plays that file.
        /// </summary>
        public class Event
        {
            public string name;
            public string phone;
            public string smstext;
            public string voicemessage;
            /// <summary>
            /// Due time; events.dat stores it as whole seconds from an epoch DateTime that both
            /// reader and writer build, so sub-second parts are lost on a save and load.
            /// </summary>
            public DateTime Date;
            /// <summary>
            /// Set once the event has been acted on; SmsTimer_Tick skips sent events and SaveAll
            /// persists the flag.
            /// </summary>
            public bool sent;
        }
        /// <summary>
        /// Used only in MainForm_Load to fill the Contacts box, then disposed and set to null
        /// there; later code must not touch it.
        /// </summary>
        private OutlookSession mySession = new OutlookSession();
        private MainMenu mainMenu1;
        [DllImport("coredll.dll")]
        internal static extern IntPtr GetModuleHandle(String lpModuleName);

        #region system tray
        [DllImport("coredll.dll")]
        internal static extern IntPtr LoadIcon(IntPtr hInst, String IconName);
        #endregion
        IntPtr m_hLineApp = IntPtr.Zero;
        multil mm = new multil();
        Timer timer;
        MenuItem menuItem1;
        MenuItem menuItem2;
        private const int KEYEVENTF_KEYUP = 0x0002; //Key up flag
        private const int KEYEVENTF_KEYDOWN = 0x0000;
        /// <summary>
        /// True while the current call was taken by this form. It is set after key 0x72 is sent in
        /// the contact handler and cleared by the calling-state handler, by a new incoming call and
        /// by the end-of-call branch. The talk-state handler uses it to tell its own answered calls
        /// from calls taken by hand.
        /// </summary>
        bool keybd_event_flag = false;
        /// <summary>
        /// Set only by the Exit menu item; without it MainForm_Closing cancels the close and just
        /// hides the form.
        /// </summary>
        bool real_exit = false;
        InputPanel inputPanel;
        WaveOut wo;
        /// <summary>
        /// Caller details shared between the phone handlers. PhoneNum and CallerName come straight
        /// from the contact state, with placeholders; PhoneName and telephone are the keys whose
        /// MD5 names the greeting and background files.
        /// </summary>
        string PhoneName;
        string PhoneNum;
        string telephone;
        string CallerName;
        ContextMenu RecordContext;
        MenuItem menuItem4;
        MenuItem menuItem5;
        StreamReader Opt;
        Label label15;
        Notification notification;
        /// <summary>
        /// Count of recorded calls since the notification was last answered; raised at each call
        /// end and reset in notification_ResponseSubmitted.
        /// </summary>
        uint new_messages;
        /// <summary>
        /// Set by SmsTimer_Tick just before it dials a scheduled voice message. The talk-state
        /// handler then plays PathForOutgoingmessage instead of the greeting and recording, and
        /// clears the flag.
        /// </summary>
        bool OutGoingMessage;
        string PathForOutgoingmessage = "";
        /// <summary>
        /// Rec and ST are the Recorder and the file stream it writes when PerfectWave is on, for
        /// both greeting and call recordings.
        /// </summary>
        Recorder Rec;
        Stream ST;
        ImageList imageList;
        ContextMenu RulesContext;
        MenuItem menuItem13;
        MenuItem menuItem14;
        MenuItem menuItem3;
        MenuItem menuItem16;
        MenuItem menuItem15;
        MenuItem menuItem17;
        MenuItem menuItem18;
        MenuItem menuItem21;
        MenuItem menuItem20;
        MenuItem menuItem19;
        MenuItem menuItem22;
        TabPage tabPage3;
        Label label11;
        Label label3;
        Label label2;
        PictureBox pictureBox1;
        Label label1;
        TabPage tabPage2;
        CheckBox MegaBuffer;
        CheckBox PerfectWave;
        ComboBox comboBox1;
        Label label6;
        Label label5;
        CheckBox speakout;
        Label label10;
        TrackBar spv;
        CheckBox Mic;
        CheckBox checkBox1;
        CheckBox Speak;
        Label label7;
        TrackBar RecordBar;
        Label label4;
        TrackBar DelayBar;
        TabPage tabPage5;
        Button button7;
        Button button6;
        ComboBox Contacts;
        TextBox Groups;
        TreeView GView;
        Button button3;
        Button button2;
        Button button1;
        TabPage tabPage1;
        TreeView treeView;
        TabControl tabControl1;
        OpenFileDialog openFileDialog;
        MenuItem menuItem8;
        MenuItem menuItem6;
        MenuItem menuItem7;
        /// <summary>
        /// GlobalIcon is the icon set while menuItem1 shows the On text; oldIcon keeps the form
        /// icon it replaced, so menuItem1_Click can restore it.
        /// </summary>
        Icon GlobalIcon;
        Icon oldIcon;
        MenuItem menuItem26;
        MenuItem menuItem25;
        MenuItem menuItem23;
        MenuItem menuItem9;
        MenuItem menuItem28;
        CheckBox hider;
        Timer timerhide;
        Panel panel2;
        Panel panel1;
        MenuItem menuItem24;
        MenuItem menuItem27;
        MenuItem menuItem29;
        /// <summary>
        /// Synthesizes key presses; every use in this form sends a down event and then an up event
        /// for the same key code.
        /// </summary>
        [DllImport("coredll.dll", CharSet = CharSet.Unicode)]
        public static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);
        /// <summary>
        /// InitializeComponent must run before Translater, since Translater rewrites texts of the
        /// controls it creates. The three phone-state handlers are attached after both, so their
        /// handlers only see built controls with converted texts.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
            Translater();
            #region system tray
            Ni.Click += new EventHandler(notifyIcon_Click);
            #endregion
            _phoneCallContactState.Changed += new ChangeEventHandler(_phoneCallContactState_Changed);
            _phoneCallTalkState.Changed += new ChangeEventHandler(_phoneCallTalkState_Changed);
            _phoneCallCallingState.Changed += new ChangeEventHandler(_phoneCallCallingState_Changed);
        }

        /// <summary>
        /// Passes the text of the main menu entries, both context menus, every tab page and the
        /// controls on each non-About page through mm.Find, and stores the result. Later code
        /// compares texts against mm.Find of the same keys (for example menuItem1 against "Off"),
        /// so a key set here and a key looked up there must match.
        /// </summary>
        public void Translater()
        {
            menuItem1.Text = mm.Find(menuItem1.Text);
            menuItem2.Text = mm.Find(menuItem2.Text);
            menuItem10.Text = mm.Find(menuItem10.Text);
            menuItem11.Text = mm.Find(menuItem11.Text);
            menuItem12.Text = mm.Find(menuItem12.Text);
            foreach (MenuItem mit in RulesContext.MenuItems)
            {
                mit.Text = mm.Find(mit.Text);
            }
            foreach (MenuItem mit in RecordContext.MenuItems)
            {
                mit.Text = mm.Find(mit.Text);
            }
            // The About page gets only its own title replaced, and its labels keep their designer
            // text. Other pages have their children reached through TabPages[c.TabIndex].
            foreach (Control c in tabControl1.Controls)
            {
                if (c.Text != "About")
                {
                    c.Text = mm.Find(c.Text);
                    foreach (Control c1 in tabControl1.TabPages[c.TabIndex].Controls)
                    {
                        c1.Text = mm.Find(c1.Text);
                    }
                }
                else
                {
                    c.Text = mm.Find(c.Text);
                }
            }

        }

        /// <summary>
        /// Turns a caller name, number, group name or call date into the file name used under
        /// templates, backgrounds and records. The text is encoded with Encoding.Default and
        /// hashed, and each of the 16 bytes is written as two upper-case hex digits, giving 32
        /// characters; a byte of 10 becomes "0A". Null gives an empty string instead of a hash.
        /// </summary>
        private string md5(string text)
        {
            if (text == null) return "";
            string HashCode = string.Empty;
            MD5CryptoServiceProvider md5Hasher = new MD5CryptoServiceProvider();
            Encoding encoder = Encoding.Default;
            byte[] HashedDataBytes = md5Hasher.ComputeHash(encoder.GetBytes(text));
            for (int i = 0; i < HashedDataBytes.Length; i++) HashCode += HashedDataBytes[i].ToString("X2");
            return HashCode;
        }
        [DllImport("coredll.dll")]
        private static extern int SHGetSpecialFolderPath(IntPtr hwndOwner, StringBuilder lpszPath, int nFolder, int fCreate);

        [DllImport("coredll.dll")]
        private static extern bool SHCreateShortcut(StringBuilder szShortcut, StringBuilder szTarget);
        /// <summary>
        /// Removes iSecretary.lnk from special folder 7 if it is there. GetShortCut and
        /// CreateShortCut build the same path.
        /// </summary>
        private void DeleteShortCut()
        {
            StringBuilder sPersonalPath = new StringBuilder(255);
            SHGetSpecialFolderPath(IntPtr.Zero, sPersonalPath, 7, 0);
            StringBuilder sLinkPath =
               new StringBuilder(Path.Combine(sPersonalPath.ToString(),
               "iSecretary.lnk"));
            if (File.Exists(sLinkPath.ToString()))
            {
                File.Delete(sLinkPath.ToString());
            }
        }
        /// <summary>
        /// Reports whether iSecretary.lnk exists in special folder 7. MainForm_Load uses the result
        /// to set the Auto StartUp box, and checkBox1_Click uses it to choose between create and
        /// delete.
        /// </summary>
        private bool GetShortCut()
        {
            StringBuilder sPersonalPath = new StringBuilder(255);
            SHGetSpecialFolderPath(IntPtr.Zero, sPersonalPath, 7, 0);
            StringBuilder sLinkPath =
               new StringBuilder(Path.Combine(sPersonalPath.ToString(),
               "iSecretary.lnk"));
            if (File.Exists(sLinkPath.ToString()))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Writes iSecretary.lnk in special folder 7, pointing at iSecretary.exe in the directory
        /// of the running assembly.
        /// </summary>
        private void CreateShortCut()
        {
            StringBuilder sPersonalPath = new StringBuilder(255);
            SHGetSpecialFolderPath(IntPtr.Zero, sPersonalPath, 7, 0);
            StringBuilder sLinkPath =
               new StringBuilder(Path.Combine(sPersonalPath.ToString(),
               "iSecretary.lnk"));
            // The target is wrapped in double quotes so that a directory containing spaces stays
            // one path.
            StringBuilder sTargetPath =
               new StringBuilder("\"" + Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\iSecretary.exe\"");
            SHCreateShortcut(sLinkPath, sTargetPath);
        }
        /// <summary>
        /// Decides whether a number or name falls under the ignore rule, image index 5 (what
        /// menuItem20 sets). The contact handler calls it for both PhoneNum and CallerName and
        /// answers only when neither matches.
        /// </summary>
        private bool is_ignored(string s)
        {

            // Image 5 on "Other w/o Caller ID" ignores callers whose number or name is a
            // placeholder.
            if (GView.Nodes[0].Nodes[0].ImageIndex == 5)
            {
                // The contact handler puts these placeholders into PhoneNum and CallerName when
                // caller ID is missing.
                if (s == mm.Find("No number") || s == mm.Find("No name")) return true;
            }
            // Despite its name, this turns true when some member anywhere in the tree, the System
            // group included, has the caller's name.
            bool no_rules = false;
            foreach (TreeNode tn in GView.Nodes)
            {
                foreach (TreeNode tnn in tn.Nodes)
                {
                    // Only a member matching the caller's name (CallerName) counts as an existing
                    // rule. A member that matches just the number still leaves the "w/o rules"
                    // default in play.
                    if (tnn.Text == CallerName)
                    {
                        no_rules = true;
                    }
                    // A member matches s only by exact, case-sensitive text.
                    if (tnn.Text == s)
                    {
                        // The rule can sit on the member itself or on its whole group; a group
                        // with image 5 ignores every member in it.
                        if (tnn.ImageIndex == 5 || tn.ImageIndex == 5) return true;
                    }
                }
            }
            // Example: "Other w/o rules" is set to 5 and a caller named Caller1 is in no group. No
            // member text equals Caller1, no_rules stays false, and the call is ignored.
            if (GView.Nodes[0].Nodes[1].ImageIndex == 5 && !no_rules) return true;
            return false;
        }
        /// <summary>
        /// Same walk as is_ignored, but for the hang-up rule, image index 4 as set by menuItem21. A
        /// true result for PhoneNum or CallerName makes the contact handler send key 0x73 instead
        /// of answering.
        /// </summary>
        private bool is_blacked(string s)
        {

            if (GView.Nodes[0].Nodes[0].ImageIndex == 4)
            {
                if (s == mm.Find("No number") || s == mm.Find("No name")) return true;
            }
            bool no_rules = false;
            foreach (TreeNode tn in GView.Nodes)
            {
                foreach (TreeNode tnn in tn.Nodes)
                {
                    if (tnn.Text == CallerName)
                    {
                        no_rules = true;
                    }
                    {
                        if (tnn.Text == s)
                        {
                            if (tnn.ImageIndex == 4 || tn.ImageIndex == 4)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            // Image 4 on "Other w/o rules" applies the hang-up rule to any caller whose name
            // matches no member.
            if (GView.Nodes[0].Nodes[1].ImageIndex == 4 && !no_rules) return true;
            return false;
        }

        /// <summary>
        /// State watchers built from raw SystemProperty numbers; the constructor attaches their
        /// Changed handlers.
        /// </summary>
        SystemState _phoneCallContactState = new SystemState((SystemProperty)73);
        SystemState _phoneCallCallingState = new SystemState((SystemProperty)74);
        /// <summary>
        /// Refreshes PhoneName from property 41 when it has a value, and clears keybd_event_flag,
        /// so a change here drops the mark that the current call was answered by this form.
        /// </summary>
        private void _phoneCallCallingState_Changed(object sender, ChangeEventArgs args)
        {
            if ((string)SystemState.GetValue((SystemProperty)41) != null)
            {
                PhoneName = (string)SystemState.GetValue((SystemProperty)41);
            }
            keybd_event_flag = false;
        }
        /// <summary>
        /// Its Changed event drives the greeting, recording and end-of-call work in
        /// _phoneCallTalkState_Changed.
        /// </summary>
        SystemState _phoneCallTalkState = new SystemState((SystemProperty)80);
        /// <summary>
        /// Runs on every change of the caller contact state. PhoneNum and CallerName get placeholder
        /// texts when the caller has no number or name, so the rule checks can match those
        /// placeholders.
        /// </summary>
        private void _phoneCallContactState_Changed(object sender, ChangeEventArgs args)
        {
            // After these lines neither PhoneNum nor CallerName is null, which is_ignored and
            // is_blacked rely on when they compare against node texts.
            PhoneNum = (string)SystemState.GetValue((SystemProperty)103);
            if (PhoneNum == null) PhoneNum = mm.Find("No number");

            CallerName = (string)SystemState.GetValue((SystemProperty)101);
            if (CallerName == null) CallerName = mm.Find("No name");

            // Clears the outgoing-message mark that SmsTimer_Tick sets before dialing.
            OutGoingMessage = false;
            if (SystemState.PhoneIncomingCall)
            {
                keybd_event_flag = false;
                // A call taken by hand looks up its background by this caller, not by an earlier one.
                PhoneName = CallerName;
                telephone = PhoneNum;
            }
            // Answers only while menuItem1 shows the Off text (its starting state), the phone
            // rings, no rule hangs up on or ignores either the number or the name, and no call is
            // already in talk.
            if (menuItem1.Text == mm.Find("Off") && SystemState.PhoneIncomingCall && !is_blacked(PhoneNum) && !is_ignored(PhoneNum) && !is_blacked(CallerName) && !is_ignored(CallerName) && !SystemState.PhoneCallTalking)
            {
                if (SystemState.PhoneIncomingCall)
                {
                    PhoneName = (string)SystemState.GetValue((SystemProperty)101);
                    telephone = (string)SystemState.GetValue((SystemProperty)103);
                    if (PhoneName == null) PhoneName = mm.Find("No name");
                    if (telephone == null) telephone = mm.Find("No telephone number");
                    keybd_event_flag = false;
                    // The wait comes from DelayBar in seconds, 0 to 25; at 0 a fixed 500 ms is
                    // used. Example: DelayBar 3 sleeps 3000 ms.
                    if (DelayBar.Value != 0) System.Threading.Thread.Sleep(DelayBar.Value * 1000);
                    else System.Threading.Thread.Sleep(500);
                    // Checked again after the wait: if the ringing stopped, no record is added and
                    // no key is sent.
                    if (SystemState.PhoneIncomingCall)
                    {
                        DateTime Callstart = DateTime.Now;
                        // New records go to index 0, and the talk-state handler later relies on
                        // that index to find this call's date node.
                        treeView.Nodes.Insert(0, new TreeNode(PhoneName));
                        treeView.Nodes[0].ImageIndex = 0;
                        // The child order is fixed at phone, Play!, date, plus a length child
                        // added at call end. treeView_AfterSelect, menuItem26, the delete items
                        // and the record file names all index these children by position.
                        treeView.Nodes[0].Nodes.Add(mm.Find("Phone #: ") + PhoneNum);
                        treeView.Nodes[0].Nodes[0].ImageIndex = 1;
                        treeView.Nodes[0].Nodes.Add(mm.Find("Play!"));
                        treeView.Nodes[0].Nodes[1].ImageIndex = 0;
                        // This date text is hashed to name the recording under records, so it must
                        // stay unchanged while the record exists.
                        treeView.Nodes[0].Nodes.Add(mm.Find("Date: ") + Callstart.ToLocalTime());
                        treeView.Nodes[0].Nodes[2].ImageIndex = 2;
                        // Key 0x72 is sent only after the record exists, and keybd_event_flag
                        // marks the call so the talk-state handler plays the greeting and records.
                        keybd_event(0x72, 0, KEYEVENTF_KEYDOWN, 0);
                        keybd_event(0x72, 0, KEYEVENTF_KEYUP, 0);
                        keybd_event_flag = true;
                    }
                }
            }
            // Independent of the On/Off state: a caller under the hang-up rule gets key 0x73 even
            // when auto-answer is not running.
            if ((is_blacked(PhoneNum) || is_blacked(CallerName)) && SystemState.PhoneIncomingCall)
            {
                keybd_event(0x73, 0, KEYEVENTF_KEYDOWN, 0);
                keybd_event(0x73, 0, KEYEVENTF_KEYUP, 0);
            }
        }
        /// <summary>
        /// Runs on every change of the talk state and takes one of four paths. It plays a
        /// background on a call taken by hand, plays a scheduled voice message on an outgoing call,
        /// plays the greeting and starts recording on a call answered here, or finishes the
        /// recording and notifies when such a call ends.
        /// </summary>
        private void _phoneCallTalkState_Changed(object sender, ChangeEventArgs args)
        {

            // SmsTimer flips on each talk-state change: it starts enabled, the first change stops
            // it and the next one starts it again.
            if (SmsTimer.Enabled)
            {
                SmsTimer.Enabled = false;
            }
            else
            {
                SmsTimer.Enabled = true;
            }
            // Calls taken by hand: the background search tries the caller's name, then the number,
            // then any group containing a member named PhoneName.
            if (!OutGoingMessage && !keybd_event_flag && SystemState.PhoneCallTalking)
            {
                try
                {
                    new Player();
                    // The loop plays the file back to back until talking stops; each play blocks
                    // for the file's length.
                    if (File.Exists(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\backgrounds\\" + md5(PhoneName) + ".wav"))
                    {
                        // The speaker key is sent only if GetSpeakerStatus still reports the
                        // speaker off after ToggleSpeakerPhone.
                        ToggleSpeakerPhone();
                        if (!SpeakerPhone.GetSpeakerStatus()) ToggleSpeakerByKey();
                        while (SystemState.PhoneCallTalking)
                        {
                            wo = new WaveOut();
                            // MegaBuffer picks 4194304 instead of 2097152 as the buffer argument
                            // to WaveOut.Play, and spv, the Speaker volume trackbar ranging from 0
                            // to 65535, goes in as the last argument.
                            if (MegaBuffer.Checked) wo.Play(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\backgrounds\\" + md5(PhoneName) + ".wav", 4194304, 65535, 65535, (uint)spv.Value);
                            else wo.Play(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\backgrounds\\" + md5(PhoneName) + ".wav", 2097152, 65535, 65535, (uint)spv.Value);
                            // Sleeping for Milliseconds() keeps this WaveOut alive for the
                            // playback length before it is disposed.
                            System.Threading.Thread.Sleep((int)wo.Milliseconds());
                            wo.Dispose();
                        }
                    }
                    else
                    {
                        if (File.Exists(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\backgrounds\\" + md5(telephone) + ".wav"))
                        {
                            ToggleSpeakerPhone();
                            if (!SpeakerPhone.GetSpeakerStatus()) ToggleSpeakerByKey();
                            while (SystemState.PhoneCallTalking)
                            {
                                wo = new WaveOut();
                                if (MegaBuffer.Checked) wo.Play(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\backgrounds\\" + md5(telephone) + ".wav", 4194304, 65535, 65535, (uint)spv.Value);
                                else wo.Play(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\backgrounds\\" + md5(telephone) + ".wav", 2097152, 65535, 65535, (uint)spv.Value);
                                System.Threading.Thread.Sleep((int)wo.Milliseconds());
                                wo.Dispose();
                            }
                        }
                        else
                        {

                            // Group fallback: the first member named PhoneName whose group has a
                            // background file starts the loop. After talking stops, the walk
                            // continues, but any further loop exits at once.
                            foreach (TreeNode d in GView.Nodes)
                            {
                                foreach (TreeNode e in d.Nodes)
                                {

                                    if (e.Text == PhoneName)
                                    {

                                        if (File.Exists(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\backgrounds\\" + md5(d.Text) + ".wav"))
                                        {
                                            ToggleSpeakerPhone();
                                            if (!SpeakerPhone.GetSpeakerStatus()) ToggleSpeakerByKey();
                                            while (SystemState.PhoneCallTalking)
                                            {
                                                wo = new WaveOut();
                                                if (MegaBuffer.Checked) wo.Play(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\backgrounds\\" + md5(d.Text) + ".wav", 4194304, 65535, 65535, (uint)spv.Value);
                                                else wo.Play(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\backgrounds\\" + md5(d.Text) + ".wav", 2097152, 65535, 65535, (uint)spv.Value);
                                                System.Threading.Thread.Sleep((int)wo.Milliseconds());
                                                wo.Dispose();
                                            }
                                        }
                                    }
                                }
                            }


                        }
                    }
                }
                catch
                {
                    // Any exception in the playback above ends here, with a hint to try another
                    // wave or turn on MegaBuffer.
                    MessageBox.Show(mm.Find("Try another wave or turn on MegaBuffer"));
                }
            }
            // Branch for the call SmsTimer_Tick placed. The file plays once, key 0x73 is sent, and
            // the file is deleted afterwards.
            if (OutGoingMessage)
            {
                if (File.Exists(PathForOutgoingmessage))
                {
                    // With SpeakerOut checked, the speaker is switched on for playback and back
                    // off after it; the GetSpeakerStatus checks send key 0x7f when the toggle call
                    // left the wrong state.
                    if (speakout.Checked)
                    {
                        ToggleSpeakerPhone();
                        if (!SpeakerPhone.GetSpeakerStatus()) ToggleSpeakerByKey();
                    }
                    wo = new WaveOut();
                    if (MegaBuffer.Checked) wo.Play(PathForOutgoingmessage, 4194304, 65535, 65535, (uint)spv.Value);
                    else wo.Play(PathForOutgoingmessage, 2097152, 65535, 65535, (uint)spv.Value);
                    System.Threading.Thread.Sleep((int)wo.Milliseconds());
                    wo.Dispose();
                    wo = null;
                    if (speakout.Checked)
                    {
                        ToggleSpeakerPhone();
                        if (SpeakerPhone.GetSpeakerStatus()) ToggleSpeakerByKey();
                    }
                    keybd_event(0x73, 0, KEYEVENTF_KEYDOWN, 0);
                    keybd_event(0x73, 0, KEYEVENTF_KEYUP, 0);
                    // Reached only when the file existed; a missing file just clears the mark
                    // below.
                    File.Delete(PathForOutgoingmessage);
                }
                OutGoingMessage = false;
            }
            // Branch for calls answered here. The order is speaker on, greeting, beep, speaker
            // back, mute, recording start, then the second counter; each play blocks for its
            // length, so recording starts only after the greeting and beep end.
            if (menuItem1.Text == mm.Find("Off") && keybd_event_flag && SystemState.PhoneCallTalking)
            {
                if (speakout.Checked)
                {
                    ToggleSpeakerPhone();
                    if (!SpeakerPhone.GetSpeakerStatus()) ToggleSpeakerByKey();
                }
                System.Threading.Thread.Sleep(100);
                // Greeting order: the template named by PhoneName, else the one named by
                // telephone, else that of the group of a member named PhoneName, else the System
                // template. At most one of them plays.
                if (File.Exists(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\templates\\" + md5(PhoneName) + ".wav") || File.Exists(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\templates\\" + md5(telephone) + ".wav"))
                {
                    if (File.Exists(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\templates\\" + md5(PhoneName) + ".wav"))
                    {
                        wo = new WaveOut();
                        if (MegaBuffer.Checked) wo.Play(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\templates\\" + md5(PhoneName) + ".wav", 4194304, 65535, 65535, (uint)spv.Value);
                        else wo.Play(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\templates\\" + md5(PhoneName) + ".wav", 2097152, 65535, 65535, (uint)spv.Value);
                        System.Threading.Thread.Sleep((int)wo.Milliseconds());
                        wo.Dispose();
                    }
                    else
                    {
                        wo = new WaveOut();
                        if (MegaBuffer.Checked) wo.Play(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\templates\\" + md5(telephone) + ".wav", 4194304, 65535, 65535, (uint)spv.Value);
                        else wo.Play(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\templates\\" + md5(telephone) + ".wav", 2097152, 65535, 65535, (uint)spv.Value);
                        System.Threading.Thread.Sleep((int)wo.Milliseconds());
                        wo.Dispose();
                    }
                }
                else
                {
                    // found_template breaks both loops after the first group whose template
                    // exists; a matching member in a group without a template lets the search go
                    // on.
                    bool found_template = false;
                    foreach (TreeNode d in GView.Nodes)
                    {
                        foreach (TreeNode e in d.Nodes)
                        {

                            if (e.Text == PhoneName)
                            {
                                if (File.Exists(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\templates\\" + md5(d.Text) + ".wav"))
                                {
                                    wo = new WaveOut();
                                    if (MegaBuffer.Checked) wo.Play(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\templates\\" + md5(d.Text) + ".wav", 4194304, 65535, 65535, (uint)spv.Value);
                                    else wo.Play(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\templates\\" + md5(d.Text) + ".wav", 2097152, 65535, 65535, (uint)spv.Value);
                                    System.Threading.Thread.Sleep((int)wo.Milliseconds());
                                    wo.Dispose();
                                    found_template = true;
                                    break;
                                }
                            }
                        }
                        if (found_template) break;
                    }
                    if (!found_template)
                    {
                        // The System template is found by hashing mm.Find("System"), the same text
                        // the System group node carries.
                        if (File.Exists(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\templates\\" + md5(mm.Find("System")) + ".wav"))
                        {
                            wo = new WaveOut();
                            if (MegaBuffer.Checked) wo.Play(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\templates\\" + md5(mm.Find("System")) + ".wav", 4194304, 65535, 65535, (uint)spv.Value);
                            else wo.Play(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\templates\\" + md5(mm.Find("System")) + ".wav", 2097152, 65535, 65535, (uint)spv.Value);
                            System.Threading.Thread.Sleep((int)wo.Milliseconds());
                            wo.Dispose();
                        }
                    }
                }
                // beep.wav plays after whichever greeting ran, or alone when none did, with the
                // fixed 2097152 buffer whatever MegaBuffer says.
                wo = new WaveOut();
                wo.Play(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\templates\\beep.wav", 2097152, 65535, 65535, (uint)spv.Value);
                System.Threading.Thread.Sleep((int)wo.Milliseconds());
                wo.Dispose();
                wo = null;
                // The speaker goes back off here only when SpeakerIn is unchecked; with SpeakerIn
                // checked it stays on for the recording.
                if (!Speak.Checked && speakout.Checked)
                {
                    ToggleSpeakerPhone();
                    if (SpeakerPhone.GetSpeakerStatus()) ToggleSpeakerByKey();
                }
                // With Microphone Off checked, RilWrapper.RIL.SetMute is called before recording
                // begins.
                if (Mic.Checked) RilWrapper.RIL.SetMute();
                // PerfectWave records through Recorder straight into the file; otherwise WaveIn is
                // started here, and the end-of-call branch saves it to the file.
                if (PerfectWave.Checked)
                {
                    if (SystemState.PhoneCallTalking)
                    {
                        try
                        {

                            // Named by the MD5 of the date node of record 0, the record the
                            // contact handler inserted for this call.
                            ST = File.OpenWrite(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\records\\" + md5(treeView.Nodes[0].Nodes[2].Text) + ".wav");
                            Rec = new Recorder();
                            // SelectedIndex 0 to 11 follows the order of the comboBox1 items, from
                            // Mono16bit11kHz to Stereo8bit44kHz, and RecordBar.Value gives the
                            // length in seconds. An index outside that range starts no recording.
                            if (comboBox1.SelectedIndex == 0)
                                Rec.RecordFor(ST, (short)RecordBar.Value, SoundFormats.Mono16bit11kHz);
                            if (comboBox1.SelectedIndex == 1)
                                Rec.RecordFor(ST, (short)RecordBar.Value, SoundFormats.Mono16bit22kHz);
                            if (comboBox1.SelectedIndex == 2)
                                Rec.RecordFor(ST, (short)RecordBar.Value, SoundFormats.Mono16bit44kHz);
                            if (comboBox1.SelectedIndex == 3)
                                Rec.RecordFor(ST, (short)RecordBar.Value, SoundFormats.Mono8bit11kHz);
                            if (comboBox1.SelectedIndex == 4)
                                Rec.RecordFor(ST, (short)RecordBar.Value, SoundFormats.Mono8bit22kHz);
                            if (comboBox1.SelectedIndex == 5)
                                Rec.RecordFor(ST, (short)RecordBar.Value, SoundFormats.Mono8bit44kHz);
                            if (comboBox1.SelectedIndex == 6)
                                Rec.RecordFor(ST, (short)RecordBar.Value, SoundFormats.Stereo16bit11kHz);
                            if (comboBox1.SelectedIndex == 7)
                                Rec.RecordFor(ST, (short)RecordBar.Value, SoundFormats.Stereo16bit22kHz);
                            if (comboBox1.SelectedIndex == 8)
                                Rec.RecordFor(ST, (short)RecordBar.Value, SoundFormats.Stereo16bit44kHz);
                            if (comboBox1.SelectedIndex == 9)
                                Rec.RecordFor(ST, (short)RecordBar.Value, SoundFormats.Stereo8bit11kHz);
                            if (comboBox1.SelectedIndex == 10)
                                Rec.RecordFor(ST, (short)RecordBar.Value, SoundFormats.Stereo8bit22kHz);
                            if (comboBox1.SelectedIndex == 11)
                                Rec.RecordFor(ST, (short)RecordBar.Value, SoundFormats.Stereo8bit44kHz);
                        }

                        catch
                        {
                            // If Recorder fails, PerfectWave is unchecked, and the next SaveAll
                            // stores it that way. WaveIn takes over, so the end-of-call branch
                            // saves through Wi.
                            PerfectWave.Checked = false;
                            if (SystemState.PhoneCallTalking)
                            {
                                Wi = new WaveIn();
                                // The first Preload argument is RecordBar seconds times 1000.
                                // Limits up to 60 use 1048576 and longer ones 2097152; for
                                // example, RecordBar 90 gives Preload(90000, 2097152).
                                if (RecordBar.Value <= 60)
                                {
                                    Wi.Preload(RecordBar.Value * 1000, 1048576);
                                }
                                else
                                {
                                    Wi.Preload(RecordBar.Value * 1000, 2097152);
                                }
                                Wi.Start();
                            }
                        }
                    }
                }
                else if (SystemState.PhoneCallTalking)
                {
                    // Same WaveIn start as the fallback above, used when PerfectWave is off from
                    // the outset.
                    Wi = new WaveIn();
                    if (RecordBar.Value <= 60)
                    {
                        Wi.Preload(RecordBar.Value * 1000, 1048576);
                    }
                    else
                    {
                        Wi.Preload(RecordBar.Value * 1000, 2097152);
                    }
                    Wi.Start();
                }
                // SpeakerIn without SpeakerOut switches the speaker on only now, for the recording
                // part of the call.
                if (Speak.Checked && !speakout.Checked)
                {
                    ToggleSpeakerPhone();
                    if (!SpeakerPhone.GetSpeakerStatus()) ToggleSpeakerByKey();
                }
                // minute, second and spec_Second restart at zero for this call; timer_Tick counts
                // them once a second until the end-of-call branch stops it.
                minute = 0;
                second = 0;
                spec_Second = 0;
                timer.Enabled = true;
            }
            else if (keybd_event_flag && !SystemState.PhoneCallTalking)
            {
                // End of a call answered here: the speaker goes back off if SpeakerIn had it on,
                // the recording is finished, and the record gets its length.
                if (Speak.Checked)
                {
                    ToggleSpeakerPhone();
                    if (SpeakerPhone.GetSpeakerStatus()) ToggleSpeakerByKey();
                }
                try
                {
                    // Appends the length to the record title; with the raw keys a caller named
                    // Caller1 after 65 seconds reads "Caller1: 1m. 5s.".
                    treeView.Nodes[0].Text += ": " + minute + mm.Find("m. ") + second + mm.Find("s.");
                    // Reads PerfectWave at the end of the call. The start branch unchecks it when
                    // Recorder fails, so the recorder that actually ran is the one stopped or
                    // saved.
                    if (PerfectWave.Checked)
                    {
                        if (Rec != null)
                        {
                            if (Rec.Recording) Rec.Stop();
                            Rec = null;
                        }
                    }
                    else
                    {
                        if (Wi != null)
                        {
                            // Saved under the same MD5 of record 0's date node that the start
                            // branch used.
                            Wi.Save(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\records\\" + md5(treeView.Nodes[0].Nodes[2].Text) + ".wav");
                            Wi.Dispose();
                        }
                        Wi = null;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                timer.Enabled = false;
                keybd_event_flag = false;
                // The length becomes child 3, which records.dat keeps as its fifth field.
                treeView.Nodes[0].Nodes.Add(mm.Find("Length: ") + minute + mm.Find("m ") + second + mm.Find("s"));
                treeView.Nodes[0].Nodes[3].ImageIndex = 2;

                // SaveAll runs before the notification, so the new record and length are already
                // on disk.
                new_messages++;
                SaveAll();
                // The notification body is HTML with a form; the View submit raises
                // ResponseSubmitted, handled by notification_ResponseSubmitted.
                StringBuilder nt = new StringBuilder();
                nt.Append("<html><body>");
                nt.Append(mm.Find("You have ") + new_messages + mm.Find(" voice message(s)") + ".<br>");
                nt.Append("<form method='GET' action=notify>");
                nt.Append("<input type='submit' value='" + mm.Find("View") + "'>");
                nt.Append("<input type=button name='cmd:2' value='"+mm.Find("Cancel")+"'>");
                nt.Append("</body></html>");
                notification.Text = nt.ToString();
                // Shown for 10 seconds.
                notification.InitialDuration = 10;
                notification.Visible = true;

            }
        }
        /// <summary>
        /// Only forwards to the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// This method is required for Windows Forms designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        MenuItem menuItem10;
        MenuItem menuItem11;
        /// <summary>
        /// WaveIn used when PerfectWave is off, both for greeting recording in button1_Click and
        /// button3_Click and for call recording; it is set to null after each save.
        /// </summary>
        WaveIn Wi;
        Timer SmsTimer;
        MenuItem menuItem12;
        /// <summary>
        /// Builds every control, menu and timer, wires the event handlers, and sets the designer
        /// texts that Translater later passes through mm.Find. SmsTimer starts enabled at 60000 ms,
        /// and timer ticks every 1000 ms once enabled.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.mainMenu1 = new MainMenu();
            this.menuItem1 = new MenuItem();
            this.menuItem2 = new MenuItem();
            menuItem29 = new MenuItem();
            menuItem10 = new MenuItem();
            menuItem11 = new MenuItem();
            this.timer = new System.Windows.Forms.Timer();
            menuItem12 = new MenuItem();
            menuItem28 = new MenuItem();
            RecordContext = new ContextMenu();
            menuItem26 = new MenuItem();
            menuItem25 = new MenuItem();
            menuItem23 = new MenuItem();
            menuItem9 = new MenuItem();
            menuItem4 = new MenuItem();
            menuItem5 = new MenuItem();
            this.imageList = new System.Windows.Forms.ImageList();
            RulesContext = new ContextMenu();
            menuItem8 = new MenuItem();
            menuItem6 = new MenuItem();
            menuItem7 = new MenuItem();
            menuItem22 = new MenuItem();
            menuItem21 = new MenuItem();
            menuItem20 = new MenuItem();
            menuItem27 = new MenuItem();
            menuItem24 = new MenuItem();
            menuItem19 = new MenuItem();
            menuItem16 = new MenuItem();
            menuItem15 = new MenuItem();
            menuItem17 = new MenuItem();
            menuItem13 = new MenuItem();
            menuItem14 = new MenuItem();
            menuItem18 = new MenuItem();
            menuItem3 = new MenuItem();
            this.inputPanel = new Microsoft.WindowsCE.Forms.InputPanel();
            this.label15 = new System.Windows.Forms.Label();
            this.notification = new Microsoft.WindowsCE.Forms.Notification();
            this.SmsTimer = new System.Windows.Forms.Timer();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.label11 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.hider = new System.Windows.Forms.CheckBox();
            this.MegaBuffer = new System.Windows.Forms.CheckBox();
            this.PerfectWave = new System.Windows.Forms.CheckBox();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.label6 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label5 = new System.Windows.Forms.Label();
            this.speakout = new System.Windows.Forms.CheckBox();
            this.label10 = new System.Windows.Forms.Label();
            this.spv = new System.Windows.Forms.TrackBar();
            this.Mic = new System.Windows.Forms.CheckBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.Speak = new System.Windows.Forms.CheckBox();
            this.label7 = new System.Windows.Forms.Label();
            this.RecordBar = new System.Windows.Forms.TrackBar();
            this.label4 = new System.Windows.Forms.Label();
            this.DelayBar = new System.Windows.Forms.TrackBar();
            this.tabPage5 = new System.Windows.Forms.TabPage();
            this.button7 = new System.Windows.Forms.Button();
            this.button6 = new System.Windows.Forms.Button();
            this.Contacts = new System.Windows.Forms.ComboBox();
            this.Groups = new System.Windows.Forms.TextBox();
            this.GView = new System.Windows.Forms.TreeView();
            this.button3 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.treeView = new System.Windows.Forms.TreeView();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.timerhide = new System.Windows.Forms.Timer();
            this.tabPage3.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tabPage5.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "Off";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.MenuItems.Add(this.menuItem29);
            this.menuItem2.MenuItems.Add(this.menuItem12);
            this.menuItem2.MenuItems.Add(this.menuItem28);
            this.menuItem2.MenuItems.Add(this.menuItem10);
            this.menuItem2.MenuItems.Add(this.menuItem11);
            this.menuItem2.Text = "Menu";
            // 
            // menuItem29
            // 

            menuItem29.Text = "Check updates";
            menuItem29.Click += new System.EventHandler(this.menuItem29_Click);
            // 
            // menuItem10
            // 
            
            menuItem10.Text = "Hide";
            menuItem10.Click += new System.EventHandler(this.menuItem10_Click);
            // 
            // menuItem11
            // 
           
            menuItem11.Text = "Exit";
            menuItem11.Click += new System.EventHandler(this.menuItem11_Click);
            // 
            // timer
            // 
            this.timer.Interval = 1000;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // menuItem12
            // 
          
            menuItem12.Text = "Events && VMail";
            menuItem12.Click += new System.EventHandler(this.menuItem12_Click);
            // 
            // menuItem28
            // 

            menuItem28.Text = "-";
            // 
            // RecordContext
            // 
            RecordContext.MenuItems.Add(menuItem26);
            RecordContext.MenuItems.Add(menuItem25);
            RecordContext.MenuItems.Add(menuItem23);
            RecordContext.MenuItems.Add(menuItem9);
            RecordContext.MenuItems.Add(menuItem4);
            RecordContext.MenuItems.Add(menuItem5);
            // 
            // menuItem26
            // 
     
            menuItem26.Text = "Call";
            menuItem26.Click += new System.EventHandler(this.menuItem26_Click);
            // 
            // menuItem25
            // 
 
            menuItem25.Text = "-";
            // 
            // menuItem23
            // 
         
            menuItem23.Text = "Stop";
            menuItem23.Click += new System.EventHandler(this.menuItem23_Click);
            // 
            // menuItem9
            // 
       
            menuItem9.Text = "-";
            // 
            // menuItem4
            // 
         
            menuItem4.Text = "Clear All";
            menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuItem5
            // 
          
            menuItem5.Text = "Delete";
            menuItem5.Click += new System.EventHandler(this.menuItem5_Click);
            // 
            // imageList
            // 
            this.imageList.Images.Clear();
            this.imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            this.imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
            this.imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
            this.imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource3"))));
            this.imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource4"))));
            this.imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource5"))));
            // 
            // RulesContext
            // 
            RulesContext.MenuItems.Add(menuItem8);
            RulesContext.MenuItems.Add(menuItem6);
            RulesContext.MenuItems.Add(menuItem7);
            RulesContext.MenuItems.Add(menuItem22);
            RulesContext.MenuItems.Add(menuItem21);
            RulesContext.MenuItems.Add(menuItem20);
            RulesContext.MenuItems.Add(menuItem27);
            RulesContext.MenuItems.Add(menuItem24);
            RulesContext.MenuItems.Add(menuItem19);
            RulesContext.MenuItems.Add(menuItem16);
            RulesContext.MenuItems.Add(menuItem15);
            RulesContext.MenuItems.Add(menuItem17);
            RulesContext.MenuItems.Add(menuItem13);
            RulesContext.MenuItems.Add(menuItem14);
            RulesContext.MenuItems.Add(menuItem18);
            RulesContext.MenuItems.Add(menuItem3);
            // 
            // menuItem8
            // 
         
            menuItem8.Text = "Set sound background";
            menuItem8.Click += new System.EventHandler(this.menuItem8_Click);
            // 
            // menuItem6
            // 
         
            menuItem6.Text = "Remove sound background";
            menuItem6.Click += new System.EventHandler(this.menuItem6_Click);
            // 
            // menuItem7
            // 
            
            menuItem7.Text = "-";
            // 
            // menuItem22
            // 
          
            menuItem22.Text = "Take up call";
            menuItem22.Click += new System.EventHandler(this.menuItem22_Click);
            // 
            // menuItem21
            // 
      
            menuItem21.Text = "Hang up call for this contact";
            menuItem21.Click += new System.EventHandler(this.menuItem21_Click);
            // 
            // menuItem20
            // 
         
            menuItem20.Text = "Ignore call for this contact";
            menuItem20.Click += new System.EventHandler(this.menuItem20_Click);
            // 
            // menuItem27
            // 

            menuItem27.Text = "-";
            // 
            // menuItem24
            // 
        
            menuItem24.Text = "Load answer from wav file";
            menuItem24.Click += new System.EventHandler(this.menuItem24_Click);
            // 
            // menuItem19
            // 
        
            menuItem19.Text = "-";
            // 
            // menuItem16
            // 
          
            menuItem16.Text = "Up";
            menuItem16.Click += new System.EventHandler(this.menuItem16_Click);
            // 
            // menuItem15
            // 
            
            menuItem15.Text = "Down";
            menuItem15.Click += new System.EventHandler(this.menuItem15_Click);
            // 
            // menuItem17
            // 
           
            menuItem17.Text = "-";
            // 
            // menuItem13
            // 
            
            menuItem13.Text = "Delete";
            menuItem13.Click += new System.EventHandler(this.menuItem13_Click);
            // 
            // menuItem14
            // 
          
            menuItem14.Text = "Clear All";
            menuItem14.Click += new System.EventHandler(this.menuItem14_Click);
            // 
            // menuItem18
            // 
           
            menuItem18.Text = "-";
            // 
            // menuItem3
            // 
         
            menuItem3.Text = "Clear Wave";
            menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
            // 
            // label15
            // 
            this.label15.Location = new System.Drawing.Point(3, 93);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(219, 20);
            
            this.label15.Text = "Puchase product";
            this.label15.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // notification
            // 
            this.notification.Caption = "iSecretary";
            this.notification.Icon = ((System.Drawing.Icon)(resources.GetObject("notification.Icon")));
            
            this.notification.Text = "notification";
            this.notification.ResponseSubmitted += new Microsoft.WindowsCE.Forms.ResponseSubmittedEventHandler(this.notification_ResponseSubmitted);
            // 
            // SmsTimer
            // 
            this.SmsTimer.Enabled = true;
            this.SmsTimer.Interval = 60000;
            this.SmsTimer.Tick += new System.EventHandler(this.SmsTimer_Tick);
            // 
            // tabPage3
            // 
            this.tabPage3.AutoScroll = true;
            this.tabPage3.Controls.Add(this.label11);
            this.tabPage3.Controls.Add(this.label3);
            this.tabPage3.Controls.Add(this.label2);
            this.tabPage3.Controls.Add(this.pictureBox1);
            this.tabPage3.Controls.Add(this.label1);
            this.tabPage3.Location = new System.Drawing.Point(0, 0);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new System.Drawing.Size(240, 241);
            this.tabPage3.Text = "About";
            // 
            // label11
            // 
            this.label11.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label11.Location = new System.Drawing.Point(7, 172);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(226, 20);
            this.label11.Text = "http://www.answerphone-app.example";
            this.label11.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label3.ForeColor = System.Drawing.Color.Red;
            this.label3.Location = new System.Drawing.Point(7, 221);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(226, 20);
            
            this.label3.Text = "I will be pleased for any donates";
            this.label3.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(7, 201);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(226, 20);
            
            this.label2.Text = "Sam Example (C) 2008";
            this.label2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(73, 41);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(100, 128);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.label1.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.label1.Location = new System.Drawing.Point(7, 4);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(226, 20);
            
            this.label1.Text = "iSecretary v4.6";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // tabPage2
            // 
            this.tabPage2.AutoScroll = true;
            this.tabPage2.Controls.Add(this.hider);
            this.tabPage2.Controls.Add(this.MegaBuffer);
            this.tabPage2.Controls.Add(this.PerfectWave);
            this.tabPage2.Controls.Add(this.comboBox1);
            this.tabPage2.Controls.Add(this.panel2);
            this.tabPage2.Controls.Add(this.panel1);
            this.tabPage2.Controls.Add(this.speakout);
            this.tabPage2.Controls.Add(this.label10);
            this.tabPage2.Controls.Add(this.spv);
            this.tabPage2.Controls.Add(this.Mic);
            this.tabPage2.Controls.Add(this.checkBox1);
            this.tabPage2.Controls.Add(this.Speak);
            this.tabPage2.Controls.Add(this.label7);
            this.tabPage2.Controls.Add(this.RecordBar);
            this.tabPage2.Controls.Add(this.label4);
            this.tabPage2.Controls.Add(this.DelayBar);
            this.tabPage2.Location = new System.Drawing.Point(0, 0);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Size = new System.Drawing.Size(240, 241);
            this.tabPage2.Text = "Options";
            // 
            // hider
            // 
            this.hider.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.hider.Location = new System.Drawing.Point(130, 193);
            this.hider.Name = "hider";
            this.hider.Size = new System.Drawing.Size(107, 20);
            this.hider.TabIndex = 43;
            
            this.hider.Text = "Hide on start";
            // 
            // MegaBuffer
            // 
            this.MegaBuffer.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.MegaBuffer.Location = new System.Drawing.Point(130, 216);
            this.MegaBuffer.Name = "MegaBuffer";
            this.MegaBuffer.Size = new System.Drawing.Size(107, 20);
            this.MegaBuffer.TabIndex = 37;
           
            this.MegaBuffer.Text = "MegaBuffer";
            // 
            // PerfectWave
            // 
            this.PerfectWave.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.PerfectWave.Location = new System.Drawing.Point(130, 139);
            this.PerfectWave.Name = "PerfectWave";
            this.PerfectWave.Size = new System.Drawing.Size(107, 20);
            this.PerfectWave.TabIndex = 31;
            
            this.PerfectWave.Text = "PerfectWave";
            // 
            // comboBox1
            // 
            this.comboBox1.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.comboBox1.Items.Add("Mono16bit11kHz");
            this.comboBox1.Items.Add("Mono16bit22kHz");
            this.comboBox1.Items.Add("Mono16bit44kHz");
            this.comboBox1.Items.Add("Mono8bit11kHz");
            this.comboBox1.Items.Add("Mono8bit22kHz");
            this.comboBox1.Items.Add("Mono8bit44kHz");
            this.comboBox1.Items.Add("Stereo16bit11kHz");
            this.comboBox1.Items.Add("Stereo16bit22kHz");
            this.comboBox1.Items.Add("Stereo16bit44kHz");
            this.comboBox1.Items.Add("Stereo8bit11kHz");
            this.comboBox1.Items.Add("Stereo8bit22kHz");
            this.comboBox1.Items.Add("Stereo8bit44kHz");
            this.comboBox1.Location = new System.Drawing.Point(130, 165);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(100, 24);
            this.comboBox1.TabIndex = 25;
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.SystemColors.GrayText;
            this.panel2.Controls.Add(this.label6);
            this.panel2.Location = new System.Drawing.Point(173, 78);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(43, 29);
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(4, 4);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(36, 20);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.GrayText;
            this.panel1.Controls.Add(this.label5);
            this.panel1.Location = new System.Drawing.Point(173, 23);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(43, 29);
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(4, 4);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(36, 20);
            // 
            // speakout
            // 
            this.speakout.Checked = true;
            this.speakout.CheckState = System.Windows.Forms.CheckState.Checked;
            this.speakout.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.speakout.Location = new System.Drawing.Point(130, 113);
            this.speakout.Name = "speakout";
            this.speakout.Size = new System.Drawing.Size(103, 20);
            this.speakout.TabIndex = 19;
            this.speakout.Text = "SpeakerOut";
            // 
            // label10
            // 
            this.label10.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label10.Location = new System.Drawing.Point(3, 197);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(121, 16);
            this.label10.Text = "Speaker volume:";
            // 
            // spv
            // 
            this.spv.Location = new System.Drawing.Point(3, 216);
            this.spv.Maximum = 65535;
            this.spv.Name = "spv";
            this.spv.Size = new System.Drawing.Size(121, 22);
            this.spv.TabIndex = 13;
            this.spv.TickFrequency = 6000;
            this.spv.Value = 65535;
            // 
            // Mic
            // 
            this.Mic.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.Mic.Location = new System.Drawing.Point(8, 165);
            this.Mic.Name = "Mic";
            this.Mic.Size = new System.Drawing.Size(123, 20);
            this.Mic.TabIndex = 8;
            this.Mic.Text = "Microphone Off";
            // 
            // checkBox1
            // 
            this.checkBox1.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.checkBox1.Location = new System.Drawing.Point(8, 139);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(110, 20);
            this.checkBox1.TabIndex = 0;
            this.checkBox1.Text = "Auto StartUp";
            this.checkBox1.Click += new System.EventHandler(this.checkBox1_Click);
            // 
            // Speak
            // 
            this.Speak.Checked = true;
            this.Speak.CheckState = System.Windows.Forms.CheckState.Checked;
            this.Speak.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.Speak.Location = new System.Drawing.Point(8, 113);
            this.Speak.Name = "Speak";
            this.Speak.Size = new System.Drawing.Size(110, 20);
            this.Speak.TabIndex = 1;
            this.Speak.Text = "SpeakerIn";
            // 
            // label7
            // 
            this.label7.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label7.Location = new System.Drawing.Point(3, 59);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(230, 20);
            this.label7.Text = "Max record time (seconds):";
            // 
            // RecordBar
            // 
            this.RecordBar.Location = new System.Drawing.Point(3, 78);
            this.RecordBar.Maximum = 120;
            this.RecordBar.Name = "RecordBar";
            this.RecordBar.Size = new System.Drawing.Size(100, 37);
            this.RecordBar.TabIndex = 4;
            this.RecordBar.TickFrequency = 10;
            this.RecordBar.Value = 2;
            this.RecordBar.ValueChanged += new System.EventHandler(this.RecordBar_ValueChanged);
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label4.Location = new System.Drawing.Point(3, 4);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(230, 20);
            this.label4.Text = "Delay before auto answer (seconds):";
            // 
            // DelayBar
            // 
            this.DelayBar.Location = new System.Drawing.Point(3, 23);
            this.DelayBar.Maximum = 25;
            this.DelayBar.Name = "DelayBar";
            this.DelayBar.Size = new System.Drawing.Size(100, 56);
            this.DelayBar.TabIndex = 7;
            this.DelayBar.TickFrequency = 5;
            this.DelayBar.Value = 2;
            this.DelayBar.ValueChanged += new System.EventHandler(this.DelayBar_ValueChanged);
            // 
            // tabPage5
            // 
            this.tabPage5.AutoScroll = true;
            this.tabPage5.Controls.Add(this.button7);
            this.tabPage5.Controls.Add(this.button6);
            this.tabPage5.Controls.Add(this.Contacts);
            this.tabPage5.Controls.Add(this.Groups);
            this.tabPage5.Controls.Add(this.GView);
            this.tabPage5.Controls.Add(this.button3);
            this.tabPage5.Controls.Add(this.button2);
            this.tabPage5.Controls.Add(this.button1);
            this.tabPage5.Location = new System.Drawing.Point(0, 0);
            this.tabPage5.Name = "tabPage5";
            this.tabPage5.Size = new System.Drawing.Size(232, 239);
            this.tabPage5.Text = "Answer Rules";
            // 
            // button7
            // 
            this.button7.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.button7.Location = new System.Drawing.Point(172, 37);
            this.button7.Name = "button7";
            this.button7.Size = new System.Drawing.Size(59, 20);
            this.button7.TabIndex = 9;
            
            this.button7.Text = "Add";
            this.button7.Click += new System.EventHandler(this.button7_Click);
            // 
            // button6
            // 
            this.button6.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.button6.Location = new System.Drawing.Point(152, 7);
            this.button6.Name = "button6";
            this.button6.Size = new System.Drawing.Size(80, 20);
            this.button6.TabIndex = 8;
            
            this.button6.Text = "Add group";
            this.button6.Click += new System.EventHandler(this.button6_Click);
            // 
            // Contacts
            // 
            this.Contacts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
            this.Contacts.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.Contacts.Location = new System.Drawing.Point(7, 38);
            this.Contacts.Name = "Contacts";
            this.Contacts.Size = new System.Drawing.Size(159, 24);
            this.Contacts.TabIndex = 7;
            // 
            // Groups
            // 
            this.Groups.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.Groups.Location = new System.Drawing.Point(7, 7);
            this.Groups.Name = "Groups";
            this.Groups.Size = new System.Drawing.Size(139, 23);
            this.Groups.TabIndex = 6;
            this.Groups.GotFocus += new System.EventHandler(this.Groups_GotFocus);
            // 
            // GView
            // 
            this.GView.ContextMenu = RulesContext;
            this.GView.ImageIndex = 0;
            this.GView.ImageList = this.imageList;
            this.GView.Indent = 20;
            this.GView.Location = new System.Drawing.Point(7, 73);
            this.GView.Name = "GView";
            this.GView.SelectedImageIndex = 3;
            this.GView.Size = new System.Drawing.Size(226, 139);
            this.GView.TabIndex = 5;
            this.GView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.GView_AfterSelect);
            this.GView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.GView_KeyDown);
            // 
            // button3
            // 
            this.button3.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.button3.Location = new System.Drawing.Point(161, 218);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(72, 20);
            this.button3.TabIndex = 1;
            this.button3.Text = "Stop";
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // button2
            // 
            this.button2.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.button2.Location = new System.Drawing.Point(85, 218);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(69, 20);
            this.button2.TabIndex = 2;
            this.button2.Text = "Play";
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button1
            // 
            this.button1.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.button1.Location = new System.Drawing.Point(7, 218);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(72, 20);
            this.button1.TabIndex = 3;
            this.button1.Text = "Record";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.treeView);
            this.tabPage1.Location = new System.Drawing.Point(0, 0);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(240, 241);
            this.tabPage1.Text = "Records";
            // 
            // treeView
            // 
            this.treeView.ContextMenu = RecordContext;
            this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView.ImageIndex = 0;
            this.treeView.ImageList = this.imageList;
            this.treeView.Indent = 20;
            this.treeView.Location = new System.Drawing.Point(0, 0);
            this.treeView.Name = "treeView";
            this.treeView.SelectedImageIndex = 3;
            this.treeView.Size = new System.Drawing.Size(240, 241);
            this.treeView.TabIndex = 0;
            this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage5);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(240, 268);
            this.tabControl1.TabIndex = 0;
            // 
            // openFileDialog
            // 
         
            this.openFileDialog.Filter = "WAV files|*.wav";
            // 
            // timerhide
            // 
            this.timerhide.Tick += new System.EventHandler(this.timerhide_Tick);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 268);
            
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            
            this.Menu = this.mainMenu1;
            this.Name = "MainForm";
          
            this.Text = "iSecretary";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Activated += new System.EventHandler(this.MainForm_Activated);
            // Mono raises no Activated when the form first shows; Shown stands in for that first activation.
            this.Shown += new System.EventHandler(this.MainForm_Activated);
            this.Controls.Add(this.tabControl1);
            this.tabPage3.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.tabPage5.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        
        static void Main()
        {
            Application.Run(new MainForm());
        }
        /// <summary>
        /// Flips menuItem1. From Off, the form gets icon4, Ni.Modify gets its handle and the text
        /// becomes On, after which the contact handler no longer answers. From On, the old form
        /// icon returns, Ni.Modify gets the module icon and the text goes back to Off.
        /// </summary>
        private void menuItem1_Click(object sender, EventArgs e)
        {
            if (menuItem1.Text == mm.Find("Off"))
            {
                System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
                // Loaded from the embedded resource iSecretary.Resources.icon4.ico at 16 by 16.
                GlobalIcon = new Icon(asm.GetManifestResourceStream("iSecretary.Resources.icon4.ico"),16,16);
                
                Ni.Modify(GlobalIcon.Handle);
                // Taken before the form icon is replaced, so the other branch can put it back.
                oldIcon = Icon;
                this.Icon = GlobalIcon;
       
                menuItem1.Text = mm.Find("On");
            }
            else
            {
                this.Icon = oldIcon;
                // GetModuleHandle(null) gives the running executable's module, and icon "#32512"
                // is loaded from it, the same one MainForm_Load passes to Ni.Add.
                IntPtr hLibrary = GetModuleHandle(null);
                IntPtr hIcon = LoadIcon(hLibrary, "#32512");
                Ni.Modify(hIcon);
                menuItem1.Text = mm.Find("Off");
            }
        }
        /// <summary>
        /// Call length shown in the record; second wraps at 60 into minute.
        /// </summary>
        byte second = 0, minute = 0;
        /// <summary>
        /// Seconds since recording started, compared with RecordBar.Value in timer_Tick.
        /// </summary>
        int spec_Second = 0;
        /// <summary>
        /// Ticks every 1000 ms while a call answered here is in talk. Example: after 75 ticks
        /// minute is 1 and second is 15.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            second++;
            if (second == 60)
            {
                minute++;
                second = 0;

            }

            spec_Second++;
            // From the tick where spec_Second reaches RecordBar.Value, key 0x73 is sent on this
            // tick and on every later one until the end-of-call branch disables the timer.
            // Example: RecordBar 30 sends it first on tick 30.
            if (spec_Second >= RecordBar.Value)
            {
                keybd_event(0x73, 0, KEYEVENTF_KEYDOWN, 0);
                keybd_event(0x73, 0, KEYEVENTF_KEYUP, 0);
            }
        }

        /// <summary>
        /// Shows the delay in label5 with the mm.Find seconds suffix, for example "5s.".
        /// </summary>
        private void DelayBar_ValueChanged(object sender, EventArgs e)
        {
            label5.Text = DelayBar.Value.ToString() + mm.Find("s.");

        }

        /// <summary>
        /// Shows the record limit in label6 the same way.
        /// </summary>
        private void RecordBar_ValueChanged(object sender, EventArgs e)
        {
            label6.Text = RecordBar.Value.ToString() + mm.Find("s.");
        }
        /// <summary>
        /// Records a greeting for the selected rule node into templates under the MD5 of its text.
        /// Record and Play stay disabled until button3_Click saves or stops and re-enables them;
        /// that handler takes the disabled Record button as the sign that a recording is running.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            if (GView.SelectedNode != null)
            {
                DialogResult result;
                if (File.Exists(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\templates\\" + md5(GView.SelectedNode.Text) + ".wav"))
                {
                    // Asks before overwriting an existing template; No leaves everything as it
                    // was.
                    result = MessageBox.Show("Re-record. Are you sure?", "There is record!", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    if (result == DialogResult.No) return;
                }
                button1.Enabled = false;
                button2.Enabled = false;
                // A Sound on an empty path is created only to call Stop on it before recording
                // starts.
                Sound m = new Sound("");
                m.Stop();
                m = null;
                if (PerfectWave.Checked)
                {
                    try
                    {

                        ST = File.OpenWrite(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\templates\\" + md5(GView.SelectedNode.Text) + ".wav");
                        Rec = new Recorder();
                        // Same index-to-format mapping as call recording, but with a fixed length
                        // of 60 seconds.
                        if (comboBox1.SelectedIndex == 0)
                            Rec.RecordFor(ST, 60, SoundFormats.Mono16bit11kHz);
                        if (comboBox1.SelectedIndex == 1)
                            Rec.RecordFor(ST, 60, SoundFormats.Mono16bit22kHz);
                        if (comboBox1.SelectedIndex == 2)
                            Rec.RecordFor(ST, 60, SoundFormats.Mono16bit44kHz);
                        if (comboBox1.SelectedIndex == 3)
                            Rec.RecordFor(ST, 60, SoundFormats.Mono8bit11kHz);
                        if (comboBox1.SelectedIndex == 4)
                            Rec.RecordFor(ST, 60, SoundFormats.Mono8bit22kHz);
                        if (comboBox1.SelectedIndex == 5)
                            Rec.RecordFor(ST, 60, SoundFormats.Mono8bit44kHz);
                        if (comboBox1.SelectedIndex == 6)
                            Rec.RecordFor(ST, 60, SoundFormats.Stereo16bit11kHz);
                        if (comboBox1.SelectedIndex == 7)
                            Rec.RecordFor(ST, 60, SoundFormats.Stereo16bit22kHz);
                        if (comboBox1.SelectedIndex == 8)
                            Rec.RecordFor(ST, 60, SoundFormats.Stereo16bit44kHz);
                        if (comboBox1.SelectedIndex == 9)
                            Rec.RecordFor(ST, 60, SoundFormats.Stereo8bit11kHz);
                        if (comboBox1.SelectedIndex == 10)
                            Rec.RecordFor(ST, 60, SoundFormats.Stereo8bit22kHz);
                        if (comboBox1.SelectedIndex == 11)
                            Rec.RecordFor(ST, 60, SoundFormats.Stereo8bit44kHz);
                    }
                    catch
                    {
                        // On Recorder failure PerfectWave is unchecked, so button3_Click takes the
                        // WaveIn path when saving.
                        PerfectWave.Checked = false;
                        Wi = new WaveIn();
                        // With MegaBuffer: Preload(60000, 4194304); without it: Preload(30000,
                        // 2097152).
                        if (MegaBuffer.Checked) Wi.Preload(60 * 1000, 4194304);
                        else Wi.Preload(30 * 1000, 2097152);
                        Wi.Start();
                    }
                }
                else
                {
                    Wi = new WaveIn();
                    if (MegaBuffer.Checked) Wi.Preload(60 * 1000, 4194304);
                    else Wi.Preload(30 * 1000, 2097152);
                    Wi.Start();
                }
            }
        }

        /// <summary>
        /// Stops whatever button1 or button2 started. With Record disabled, Recorder is stopped or
        /// Wi is saved to templates under the MD5 of the selected node; otherwise a Sound is
        /// stopped.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            if (!button1.Enabled)
            {
                if (PerfectWave.Checked)
                {
                    Rec.Stop();
                }
                else
                {
                    // The path uses the selection at Stop time, so the rule node selected at
                    // Record must still be selected, or the greeting lands under another node's
                    // name.
                    Wi.Save(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\templates\\" + md5(GView.SelectedNode.Text) + ".wav");
                    Wi.Dispose();
                    Wi = null;
                }
            }
            else
            {
                Sound player = new Sound("");
                player.Stop();
            }
            button1.Enabled = true;
            button2.Enabled = true;
        }

        /// <summary>
        /// Plays the selected node's template from templates.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            if (GView.SelectedNode != null)
            {
                Sound sound = new Sound(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\templates\\" + md5(GView.SelectedNode.Text) + ".wav");

                sound.Play();

            }
        }
        /// <summary>
        /// Prepares the folders and restores state in a fixed order: records, the System group,
        /// rules, options, contacts, events. Options come after the System group because the last
        /// two option lines set its children's rule images.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            // templates, records and backgrounds are created beside the executable when missing;
            // every sound path in this form points into them.
            if (!Directory.Exists(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\templates"))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\templates");
            }
            if (!Directory.Exists(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\records"))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\records");
            }
            if (!Directory.Exists(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\backgrounds"))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\backgrounds");
            }
            // Default format index, which iSecretary.cfg may overwrite below.
            comboBox1.SelectedIndex = 0;
            // RilWrapper.RIL.Initialize runs here, before the talk-state handler can call SetMute.
            RilWrapper.RIL.Initialize();
            // The Auto StartUp box mirrors whether the link file exists, not a saved option.
            if (GetShortCut())
            {
                checkBox1.Checked = true;
            }
            else
            {
                checkBox1.Checked = false;
            }
            // records.dat separates records by '=' and fields by '|'. Example: "Caller1|Phone #:
            // 12345|Play!|Date: x=" gives one record with three children; the empty piece after
            // the last '=' is skipped by the loop's Length - 1.
            if (File.Exists(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\records.dat"))
            {
                try
                {
                    Opt = File.OpenText(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\records.dat");
                    string[] FullRecords;
                    string MetaOfRecords = Opt.ReadToEnd();
                    FullRecords = MetaOfRecords.Split('=');
                    for (int k = 0; k < FullRecords.Length - 1; k++)
                    {
                        treeView.Nodes.Add(FullRecords[k].Split('|')[0]);
                        treeView.Nodes[k].Nodes.Add(FullRecords[k].Split('|')[1]);
                        treeView.Nodes[k].Nodes[0].ImageIndex = 1;
                        treeView.Nodes[k].Nodes.Add(FullRecords[k].Split('|')[2]);
                        treeView.Nodes[k].Nodes[1].ImageIndex = 0;
                        treeView.Nodes[k].Nodes.Add(FullRecords[k].Split('|')[3]);
                        treeView.Nodes[k].Nodes[2].ImageIndex = 2;
                        // A fifth field exists only for records whose call ended, and it becomes
                        // length child 3.
                        if (FullRecords[k].Split('|').Length - 1 == 4)
                        {
                            treeView.Nodes[k].Nodes.Add(FullRecords[k].Split('|')[4]);
                            treeView.Nodes[k].Nodes[3].ImageIndex = 2;
                        }
                    }
                    Opt.Close();
                }
                catch
                {
                    // Any unreadable record discards all records loaded so far.
                    if (Opt != null) Opt.Close();
                    treeView.Nodes.Clear();
                }
            }
            // The System group is node 0 with fixed children "Other w/o Caller ID" at 0 and "Other
            // w/o rules" at 1; is_ignored, is_blacked, SaveAll and the option lines index them by
            // these positions.
            GView.Nodes.Add(mm.Find("System"));
            GView.Nodes[0].Nodes.Add(mm.Find("Other w/o Caller ID"));
            // GView.Nodes.Count - 1 is 0 here, so this line and the matching one below set the
            // System group's own image, not its children's.
            GView.Nodes[GView.Nodes.Count - 1].ImageIndex = 1;
            GView.Nodes[0].Nodes.Add(mm.Find("Other w/o rules"));
            GView.Nodes[GView.Nodes.Count - 1].ImageIndex = 1;
            // rules.dat ends each group with '^'; inside a group, entries are split by '=' and
            // each entry is text|image. Example: "Work|1=Desk|4=Lab|0^" gives group Work with
            // image 1, member Desk under the hang-up rule, and member Lab with image 0.
            if (File.Exists(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\rules.dat"))
            {
                try
                {
                    Opt = File.OpenText(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\rules.dat");
                    String[] Value = Opt.ReadToEnd().Split('^');
                    for (int i = 0; i < Value.Length - 1; i++)
                    {
                        GView.Nodes.Add(Value[i].Split('=')[0].Split('|')[0]);
                        GView.Nodes[GView.Nodes.Count - 1].ImageIndex = Convert.ToInt32(Value[i].Split('=')[0].Split('|')[1]);
                        foreach (String value in Value[i].Split('='))
                        {
                            // The first entry is the group header, recognised by its text
                            // equalling the group name, so a member with exactly the group's name
                            // is left out too. GView.Nodes[i + 1] is this group because System
                            // sits at 0.
                            if (value.Split('|')[0] != GView.Nodes[i + 1].Text)
                            {
                                GView.Nodes[GView.Nodes.Count - 1].Nodes.Add(value.Split('|')[0]);
                                GView.Nodes[GView.Nodes.Count - 1].Nodes[GView.Nodes[GView.Nodes.Count - 1].Nodes.Count - 1].ImageIndex = Convert.ToInt32(value.Split('|')[1]);
                            }
                        }
                    }
                    Opt.Close();
                }
                catch
                {
                    if (Opt != null) Opt.Close();
                    // A malformed file leaves only the rebuilt System group.
                    GView.Nodes.Clear();
                    GView.Nodes.Add(mm.Find("System"));
                    GView.Nodes[0].Nodes.Add(mm.Find("Other w/o Caller ID"));
                    GView.Nodes[GView.Nodes.Count - 1].ImageIndex = 1;
                    GView.Nodes[0].Nodes.Add(mm.Find("Other w/o rules"));
                    GView.Nodes[GView.Nodes.Count - 1].ImageIndex = 1;
                }
            }
            // iSecretary.cfg has one value per line in SaveAll's order: record seconds, delay,
            // SpeakerIn, Microphone Off, volume, SpeakerOut, format index, PerfectWave,
            // MegaBuffer, hide on start, and the two System children's images.
            if (File.Exists(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\iSecretary.cfg"))
            {
                Opt = File.OpenText(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\iSecretary.cfg");
                try
                {

                    // A failing line ends the reading; values already read stay applied and the
                    // rest keep their designer defaults.
                    RecordBar.Value = Convert.ToInt32(Opt.ReadLine());
                    DelayBar.Value = Convert.ToInt32(Opt.ReadLine());
                    Speak.Checked = Convert.ToBoolean(Opt.ReadLine());
                    Mic.Checked = Convert.ToBoolean(Opt.ReadLine());
                    spv.Value = Convert.ToInt32(Opt.ReadLine());
                    speakout.Checked = Convert.ToBoolean(Opt.ReadLine());
                    comboBox1.SelectedIndex = Convert.ToInt32(Opt.ReadLine());
                    PerfectWave.Checked = Convert.ToBoolean(Opt.ReadLine());
                    MegaBuffer.Checked = Convert.ToBoolean(Opt.ReadLine());
                    hider.Checked = Convert.ToBoolean(Opt.ReadLine());
                    GView.Nodes[0].Nodes[0].ImageIndex = Convert.ToInt32(Opt.ReadLine());
                    GView.Nodes[0].Nodes[1].ImageIndex = Convert.ToInt32(Opt.ReadLine());

                }
                catch
                {

                }
                Opt.Close();
            }
            // Only the Contacts.Items.Add line is the loop body; the braces that follow form a
            // plain block that runs once after the loop.
            for (int i = 0; i < mySession.Contacts.Items.Count; i++)
                Contacts.Items.Add(mySession.Contacts.Items[i].FileAs);
            {
                // events.dat holds six lines per event, in the order SaveAll writes them.
                if (File.Exists(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\events.dat"))
                {
                    StreamReader open = File.OpenText(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\events.dat");
                    try
                    {
                        while (!open.EndOfStream)
                        {
                            Event Ev = new Event();
                            // The first line is whole seconds from this epoch DateTime; for
                            // example, 86400 gives one day after it.
                            DateTime s = new DateTime(1970, 1, 1, 0, 0, 0, 0);
                            Ev.Date = s.AddSeconds(Convert.ToInt32(open.ReadLine()));
                            Ev.name = open.ReadLine();
                            Ev.phone = open.ReadLine();
                            Ev.smstext = open.ReadLine();
                            Ev.voicemessage = open.ReadLine();
                            // bool.Parse reads the "True" or "False" that ToString wrote in
                            // SaveAll.
                            Ev.sent = bool.Parse(open.ReadLine());
                            Eventss.Add(Ev);
                        }
                    }
                    catch
                    {
                        // A truncated or malformed event ends the reading; the events before it stay.
                    }
                    open.Close();
                }

                // The Outlook session is released once the contact names are copied into the box.
                mySession.Dispose();
                mySession = null;
                #region system tray
                IntPtr hLibrary = GetModuleHandle(null);
                IntPtr hIcon = LoadIcon(hLibrary, "#32512");
                Ni.Add(hIcon);
                #endregion
            }
            
        }
        iSecretary.NotifyIcon Ni = new iSecretary.NotifyIcon();
        /// <summary>
        /// Sends key 0x7f. Callers use it as a fallback when ToggleSpeakerPhone did not leave
        /// GetSpeakerStatus in the state they want.
        /// </summary>
        public static void ToggleSpeakerByKey()
        {
            keybd_event(0x7f, 0, KEYEVENTF_KEYDOWN, 0);
            keybd_event(0x7f, 0, KEYEVENTF_KEYUP, 0);
        }
        /// <summary>
        /// Calls SpeakerPhone.Speaker; every caller checks GetSpeakerStatus afterwards and falls
        /// back to ToggleSpeakerByKey.
        /// </summary>
        public static void ToggleSpeakerPhone()
        {
            SpeakerPhone.Speaker();
            
        }
        /// <summary>
        /// Rewrites all four data files from the current controls and Eventss, at each call end, on
        /// every SmsTimer tick and on real exit. Record, group and member texts must not hold '|',
        /// '=' or '^', the separators MainForm_Load splits on.
        /// </summary>
        private void SaveAll()
        {
            // The line order here must match the reads in MainForm_Load.
            StreamWriter file = File.CreateText(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\iSecretary.cfg");
            file.WriteLine(RecordBar.Value.ToString());
            file.WriteLine(DelayBar.Value.ToString());
            file.WriteLine(Convert.ToString(Speak.Checked));
            file.WriteLine(Convert.ToString(Mic.Checked));
            file.WriteLine(spv.Value.ToString());
            file.WriteLine(Convert.ToString(speakout.Checked));
            file.WriteLine(comboBox1.SelectedIndex.ToString());
            file.WriteLine(Convert.ToString(PerfectWave.Checked));
            file.WriteLine(Convert.ToString(MegaBuffer.Checked));
            file.WriteLine(Convert.ToString(hider.Checked));
            file.WriteLine(Convert.ToString(GView.Nodes[0].Nodes[0].ImageIndex));
            file.WriteLine(Convert.ToString(GView.Nodes[0].Nodes[1].ImageIndex));
            file.Close();
            file = File.CreateText(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\records.dat");
            for (int i = 0; i < treeView.Nodes.Count; i++)
            {
                string base_str = "";
                base_str += treeView.Nodes[i].Text;
                for (int j = 0; j < treeView.Nodes[i].Nodes.Count; j++)
                {
                    base_str += "|";
                    base_str += treeView.Nodes[i].Nodes[j].Text;
                }
                // Every record ends with '=', so the file ends with one, which the loader's Length
                // - 1 relies on.
                file.Write(base_str + "=");
            }
            file.Close();
            file = File.CreateText(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\rules.dat");
            // Starts at 1, so the System group is not written here; its two children's images go
            // into iSecretary.cfg instead.
            for (int i = 1; i < GView.Nodes.Count; i++)
            {
                string base_str = "";
                base_str += GView.Nodes[i].Text + "|" + GView.Nodes[i].ImageIndex.ToString();

                for (int j = 0; j < GView.Nodes[i].Nodes.Count; j++)
                {
                    base_str += "=";
                    base_str += GView.Nodes[i].Nodes[j].Text + "|" + GView.Nodes[i].Nodes[j].ImageIndex.ToString();
                }
                // Every group ends with '^', leaving the trailing empty piece the loader skips.
                file.Write(base_str + "^");
            }
            file.Close();
            StreamWriter open = File.CreateText(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\events.dat");
            for (int i = 0; i < Eventss.Count; i++)
            {
                TimeSpan span = Eventss[i].Date - new DateTime(1970, 1, 1);
                // Seconds from the epoch DateTime, cast to int; fractions are dropped.
                int NumberOfSeconds = (int)span.TotalSeconds;
                open.WriteLine(NumberOfSeconds.ToString());
                open.WriteLine(Eventss[i].name);
                open.WriteLine(Eventss[i].phone);
                open.WriteLine(Eventss[i].smstext);
                open.WriteLine(Eventss[i].voicemessage);
                open.WriteLine(Eventss[i].sent.ToString());
            }
            open.Close();
        }
        /// <summary>
        /// Only a close after the Exit item saves, calls Ni.Remove and hides the notification; any
        /// other close is cancelled and the form just hidden.
        /// </summary>
        private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (real_exit)
            {
                SaveAll();
                Ni.Remove();
                notification.Visible = false;
            }
            else
            {
                e.Cancel = true;
                Visible = false;
                Refresh();
            }

        }

        /// <summary>
        /// Shows the soft input panel when the box gets focus.
        /// </summary>
        private void textBox2_GotFocus(object sender, EventArgs e)
        {
            inputPanel.Enabled = true;
        }

        private void textBox1_GotFocus(object sender, EventArgs e)
        {
            inputPanel.Enabled = true;
        }

        /// <summary>
        /// Deletes every record's sound file, found by the MD5 of its date child, then empties the
        /// tree; records.dat changes only at the next SaveAll.
        /// </summary>
        private void menuItem4_Click(object sender, EventArgs e)
        {

            for (int i = 0; i < treeView.Nodes.Count; i++)
            {

                if (File.Exists(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\records\\" + md5(treeView.Nodes[i].Nodes[2].Text) + ".wav"))
                {
                    File.Delete(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\records\\" + md5(treeView.Nodes[i].Nodes[2].Text) + ".wav");
                }
            }
            treeView.Nodes.Clear();
        }

        /// <summary>
        /// Deletes the selected record, where a selected child stands for its parent record. The
        /// sound file is found through child 2, the date.
        /// </summary>
        private void menuItem5_Click(object sender, EventArgs e)
        {
            if (treeView.SelectedNode == null) return;
            if (treeView.SelectedNode.Parent != null)
            {
                if (File.Exists(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\records\\" + md5(treeView.SelectedNode.Parent.Nodes[2].Text) + ".wav"))
                {
                    File.Delete(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\records\\" + md5(treeView.SelectedNode.Parent.Nodes[2].Text) + ".wav");
                }
                treeView.SelectedNode.Parent.Remove();
            }
            else
            {
                if (File.Exists(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\records\\" + md5(treeView.SelectedNode.Nodes[2].Text) + ".wav"))
                {
                    File.Delete(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\records\\" + md5(treeView.SelectedNode.Nodes[2].Text) + ".wav");
                }
                treeView.SelectedNode.Remove();
            }

        }

        private void textBox3_GotFocus(object sender, EventArgs e)
        {
            inputPanel.Enabled = true;
        }

        /// <summary>
        /// Any response resets the message count, hides the notification and brings the form up on
        /// the Records tab, index 0.
        /// </summary>
        private void notification_ResponseSubmitted(object sender, ResponseSubmittedEventArgs e)
        {
           
            new_messages = 0;
            notification.Visible = false;
            Visible = true;
            Activate();
            tabControl1.SelectedIndex = 0;
        }

        /// <summary>
        /// real_exit lets MainForm_Closing save and let the close go through.
        /// </summary>
        private void menuItem11_Click(object sender, EventArgs e)
        {
            real_exit = true;
            Close();
        }

        /// <summary>
        /// Hides the form without closing it, so the phone-state handlers stay attached.
        /// </summary>
        private void menuItem10_Click(object sender, EventArgs e)
        {
            Visible = false;
            Refresh();

        }

        /// <summary>
        /// Brings the form back from hidden.
        /// </summary>
        private void notifyIcon_Click(object sender, EventArgs e)
        {
           
            Visible = true;
            Refresh();
            Activate();
        }
        /// <summary>
        /// Rounds half up: 2.5 gives 3, 2.4 gives 2, and -2.5 gives -2.
        /// </summary>
        public static double RoundUp(double valueToRound)
        {
            return Math.Floor(valueToRound + 0.5);
        }
        /// <summary>
        /// Runs every 60000 ms, and the talk-state handler toggles it. It goes through Eventss in
        /// order and acts on the first due, unsent event that has an SMS text or a voice message,
        /// then stops; each tick ends with SaveAll, so sent flags reach events.dat.
        /// </summary>
        private void SmsTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                foreach (Event Evv in Eventss)
                {
                    if ((DateTime.Compare(DateTime.Now, Evv.Date) > 0) && (Evv.sent == false))
                    {
                        if (Evv.smstext.Length > 0)
                        {
                            double number;
                            int MaxSymb = 160;
                            // When UTF-8 needs more bytes than there are characters, the text
                            // holds non-ASCII characters and the parts are cut at 80 characters;
                            // otherwise at 160.
                            byte[] bytes = Encoding.UTF8.GetBytes(Evv.smstext);
                            if (bytes.Length != Evv.smstext.Length)
                            {
                                // The integer quotient plus one gives the part count. Example: 170
                                // ASCII characters give 170 / 160 = 1, so number = 2, with parts
                                // of 160 and 10; exactly 160 characters also gives 2, with an
                                // empty second part.
                                number = RoundUp(Evv.smstext.Length / 80) + 1;
                                MaxSymb = 80;
                            }
                            else
                            {
                                number = RoundUp(Evv.smstext.Length / 160) + 1;
                                MaxSymb = 160;
                            }

                            for (int i = 0; i < number; i++)
                            {

                                Microsoft.WindowsMobile.PocketOutlook.SmsMessage mElectronicMessage = new Microsoft.WindowsMobile.PocketOutlook.SmsMessage();
                                // Every part but the last takes MaxSymb characters; the last takes
                                // the rest.
                                if (i != number - 1) mElectronicMessage.Body = Evv.smstext.Substring(i * MaxSymb, MaxSymb);
                                else mElectronicMessage.Body = Evv.smstext.Substring(i * MaxSymb);


                                mElectronicMessage.To.Add(new Recipient(Evv.name, Evv.phone));
                                mElectronicMessage.RequestDeliveryReport = true;
                                // An empty last part, as with exactly 160 characters, is not sent.
                                if (mElectronicMessage.Body.Length > 0) mElectronicMessage.Send();
                            }
                            // Marked sent after all parts have gone out.
                            Evv.sent = true;
                            #region sucks
                            // With no voice message, the tick ends after this one event.
                            if (Evv.voicemessage.Length <= 1) break;
                            #endregion
                        }
                        // A voice-message path longer than one character makes the event a call:
                        // the form is marked so the talk-state handler plays the file, and then
                        // the number is dialled.
                        if (Evv.voicemessage.Length > 1)
                        {
                            #region sucks
                            OutGoingMessage = true;
                            PathForOutgoingmessage = Evv.voicemessage;
                            Phone RealPhone = new Phone();
                            Evv.sent = true;
                            RealPhone.Talk(Evv.phone, false);
                            // Only one call per tick; remaining due events wait for later ticks.
                            break;
                            #endregion
                        }
                    }
                }
            }
            catch
            {

            }
            // Runs even when the scan threw, so flags already set are kept.
            SaveAll();
        }

        /// <summary>
        /// Opens the sms_voice form modally.
        /// </summary>
        private void menuItem12_Click(object sender, EventArgs e)
        {
            sms_voice newVoice = new sms_voice();
            newVoice.ShowDialog();
        }

        /// <summary>
        /// Adds a group named by the Groups box; empty text does nothing. With a top-level group
        /// other than System selected, the new group goes just above it; otherwise it is appended.
        /// </summary>
        private void button6_Click(object sender, EventArgs e)
        {
            if (Groups.Text.Length > 0)
            {
                if (GView.SelectedNode == null)
                {
                    GView.Nodes.Add(Groups.Text);
                    GView.Nodes[GView.Nodes.Count - 1].ImageIndex = 1;
                    Groups.Text = "";
                }
                else
                {
                    if ((GView.SelectedNode.Text != mm.Find("System")) && (GView.SelectedNode.Parent == null))
                    {
                        GView.Nodes.Insert(GView.SelectedNode.Index, new TreeNode(Groups.Text));
                        // Example: the selected group at 2 pushes the new group in at 2 and moves
                        // to 3, so Index - 1 points at the new group.
                        GView.Nodes[GView.SelectedNode.Index - 1].ImageIndex = 1;
                        Groups.Text = "";
                    }

                    else
                    {
                        GView.Nodes.Add(Groups.Text);
                        GView.Nodes[GView.Nodes.Count - 1].ImageIndex = 1;
                        Groups.Text = "";
                    }
                }
            }

        }

        /// <summary>
        /// Shows the soft input panel when the Groups box gets focus.
        /// </summary>
        private void Groups_GotFocus(object sender, EventArgs e)
        {
            inputPanel.Enabled = true;
        }

        /// <summary>
        /// Adds the Contacts text as a member with image 0. A selected group gets it appended, and
        /// a selected member gets it inserted just above, by the same index shift as button6_Click;
        /// the System group and its children take no members.
        /// </summary>
        private void button7_Click(object sender, EventArgs e)
        {
            if (GView.SelectedNode != null)
            {
                if (GView.SelectedNode.Parent == null)
                {
                    if (GView.SelectedNode.Text != mm.Find("System"))
                    {
                        GView.SelectedNode.Nodes.Add(Contacts.Text);
                        GView.SelectedNode.Nodes[GView.SelectedNode.Nodes.Count - 1].ImageIndex = 0;
                        // Typed text with no list selection resets the box: to "+" after
                        // appending, to empty after inserting.
                        if (Contacts.SelectedIndex < 0)
                        {
                            Contacts.Text = "+";
                        }
                    }
                }
                else
                {
                    if (GView.SelectedNode.Parent.Text != mm.Find("System"))
                    {
                        GView.SelectedNode.Parent.Nodes.Insert(GView.SelectedNode.Index, new TreeNode(Contacts.Text));
                        GView.SelectedNode.Parent.Nodes[GView.SelectedNode.Index - 1].ImageIndex = 0;
                        if (Contacts.SelectedIndex < 0)
                        {
                            Contacts.Text = "";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears all rules. It deletes the templates of every group and member outside System,
        /// rebuilds the System group, and puts back its children's rule images; background files
        /// stay on disk.
        /// </summary>
        private void menuItem14_Click(object sender, EventArgs e)
        {
            foreach (TreeNode group in GView.Nodes)
            {
                if (group.Text != mm.Find("System"))
                {
                    if (File.Exists(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\templates\\" + md5(group.Text) + ".wav"))
                    {
                        File.Delete(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\templates\\" + md5(group.Text) + ".wav");
                    }
                    foreach (TreeNode node in group.Nodes)
                    {
                        if (File.Exists(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\templates\\" + md5(node.Text) + ".wav"))
                        {
                            File.Delete(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\templates\\" + md5(node.Text) + ".wav");
                        }
                    }
                }
            }

            // k and j keep the System children's images across the rebuild, since the Count - 1
            // lines below set the System node's own image.
            int k = GView.Nodes[0].Nodes[0].ImageIndex;
            int j = GView.Nodes[0].Nodes[1].ImageIndex;
            GView.Nodes.Clear();
            GView.Nodes.Add(mm.Find("System"));
            GView.Nodes[0].Nodes.Add(mm.Find("Other w/o Caller ID"));
            GView.Nodes[GView.Nodes.Count - 1].ImageIndex = 1;
            GView.Nodes[0].Nodes.Add(mm.Find("Other w/o rules"));
            GView.Nodes[GView.Nodes.Count - 1].ImageIndex = 1;
            GView.Nodes[0].Nodes[0].ImageIndex = k;
            GView.Nodes[0].Nodes[1].ImageIndex = j;
        }

        /// <summary>
        /// Deletes the selected group or member, except System and its two children. A group's
        /// member templates are deleted with it, and a member's own template goes with the member.
        /// </summary>
        private void menuItem13_Click(object sender, EventArgs e)
        {
            if (GView.SelectedNode != null)
            {
                if ((GView.SelectedNode.Text != mm.Find("Other w/o Caller ID")) && (GView.SelectedNode.Text != mm.Find("Other w/o rules"))
                    && (GView.SelectedNode.Text != mm.Find("System")))
                {
                    if (GView.SelectedNode.Parent == null)
                    {
                        foreach (TreeNode node in GView.SelectedNode.Nodes)
                        {
                            if (File.Exists(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\templates\\" + md5(node.Text) + ".wav"))
                            {
                                File.Delete(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\templates\\" + md5(node.Text) + ".wav");
                            }
                        }
                        GView.SelectedNode.Remove();
                    }
                    else
                    {
                        if (File.Exists(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\templates\\" + md5(GView.SelectedNode.Text) + ".wav"))
                        {
                            File.Delete(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\templates\\" + md5(GView.SelectedNode.Text) + ".wav");
                        }
                        GView.SelectedNode.Remove();
                    }

                }
            }
        }

        /// <summary>
        /// Deletes only the template of the selected node; the node stays.
        /// </summary>
        private void menuItem3_Click(object sender, EventArgs e)
        {
            if (GView.SelectedNode != null)
            {
                if (File.Exists(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\templates\\" + md5(GView.SelectedNode.Text) + ".wav"))
                {
                    File.Delete(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\templates\\" + md5(GView.SelectedNode.Text) + ".wav");
                }
            }
        }

        /// <summary>
        /// Moves the selected member one place up within its group; top-level groups do not move.
        /// </summary>
        private void menuItem16_Click(object sender, EventArgs e)
        {
            if (GView.SelectedNode != null)
            {
                if (GView.SelectedNode.Parent != null)
                {
                    if (GView.SelectedNode.Index > 0)
                    {
                        // Moves a member up by copying it in above it and removing the
                        // original. Example: a member at 3 gets a copy at 2, the original moves to
                        // 4, and temp picks index 2. The copy keeps the member's rule state.
                        GView.Nodes[GView.SelectedNode.Parent.Index].Nodes.Insert(GView.SelectedNode.Index - 1, (TreeNode)GView.SelectedNode.Clone());
                        TreeNode temp = GView.Nodes[GView.SelectedNode.Parent.Index].Nodes[GView.SelectedNode.Index - 2];
                        GView.SelectedNode.Remove();
                        GView.SelectedNode = temp;
                    }
                }
            }
        }

        /// <summary>
        /// Moves the selected member one place down within its group.
        /// </summary>
        private void menuItem15_Click(object sender, EventArgs e)
        {
            if (GView.SelectedNode != null)
            {
                if (GView.SelectedNode.Parent != null)
                {
                    if (GView.SelectedNode.Index < GView.Nodes[GView.SelectedNode.Parent.Index].Nodes.Count - 1)
                    {
                        // Example: for a member at 1 of 4, a copy is inserted at 3 and temp takes
                        // that copy; removing the original leaves the copy at 2.
                        GView.Nodes[GView.SelectedNode.Parent.Index].Nodes.Insert(GView.SelectedNode.Index + 2, (TreeNode)GView.SelectedNode.Clone());
                        TreeNode temp = GView.Nodes[GView.SelectedNode.Parent.Index].Nodes[GView.SelectedNode.Index + 2];
                        GView.SelectedNode.Remove();
                        GView.SelectedNode = temp;
                    }
                }
            }
        }

        /// <summary>
        /// Image 4 is the hang-up rule that is_blacked reads; it can be set on groups, members and
        /// the System children alike.
        /// </summary>
        private void menuItem21_Click(object sender, EventArgs e)
        {
            if (GView.SelectedNode != null)
            {
                GView.SelectedNode.ImageIndex = 4;

            }
        }

        /// <summary>
        /// Image 5 is the ignore rule that is_ignored reads.
        /// </summary>
        private void menuItem20_Click(object sender, EventArgs e)
        {
            if (GView.SelectedNode != null)
            {
                GView.SelectedNode.ImageIndex = 5;

            }
        }

        /// <summary>
        /// Image 0 is neither rule, so such callers are answered.
        /// </summary>
        private void menuItem22_Click(object sender, EventArgs e)
        {
            if (GView.SelectedNode != null)
            {
                GView.SelectedNode.ImageIndex = 0;

            }
        }

        /// <summary>
        /// Copies the chosen WAV as the selected node's background, named by the MD5 of the node
        /// text; the talk-state handler plays it on calls taken by hand.
        /// </summary>
        private void menuItem8_Click(object sender, EventArgs e)
        {
            if (openFileDialog.ShowDialog() == DialogResult.OK && GView.SelectedNode != null)
            {
                // An existing background is replaced.
                File.Copy(openFileDialog.FileName, Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\backgrounds\\" + md5(GView.SelectedNode.Text) + ".wav", true);
            }
        }

        /// <summary>
        /// Removes the selected node's background file if there is one.
        /// </summary>
        private void menuItem6_Click(object sender, EventArgs e)
        {
            if (GView.SelectedNode == null) return;
            if (File.Exists(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\backgrounds\\" + md5(GView.SelectedNode.Text) + ".wav"))
            {
                File.Delete(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\backgrounds\\" + md5(GView.SelectedNode.Text) + ".wav");
            }
        }

        /// <summary>
        /// Builds a Sound on an empty path only to call Stop on it, as button3_Click does.
        /// </summary>
        private void menuItem23_Click(object sender, EventArgs e)
        {
            Sound player = new Sound("");
            player.Stop();
        }

        /// <summary>
        /// Selecting a Play! child plays its record's file, named by the MD5 of the sibling date
        /// child at index 2.
        /// </summary>
        private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Text == mm.Find("Play!"))
            {
                Sound sound = new Sound(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\records\\" + md5(e.Node.Parent.Nodes[2].Text) + ".wav");

                sound.Play();
            }
        }

        /// <summary>
        /// Dials the number of the selected record, or of the record whose child is selected, taken
        /// as the third space-separated word of the phone child.
        /// </summary>
        private void menuItem26_Click(object sender, EventArgs e)
        {
            if (treeView.SelectedNode != null)
            {
                if (treeView.SelectedNode.Parent != null)
                {
                    Phone phone = new Phone();
                    // Example: "Phone #: 12345" splits into "Phone", "#:" and "12345", so index 2
                    // is the number; an mm.Find text with another word count shifts it.
                    phone.Talk(treeView.SelectedNode.Parent.Nodes[0].Text.Split(' ')[2]);
                }
                else
                {
                    Phone phone = new Phone();
                    phone.Talk(treeView.SelectedNode.Nodes[0].Text.Split(' ')[2]);
                }
            }
        }

        /// <summary>
        /// Enter opens the rules context menu at 10,10 inside the tree.
        /// </summary>
        private void GView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter) RulesContext.Show(GView, new Point(10, 10));
        }
        /// <summary>
        /// Keeps the hide-on-start step to the first activation.
        /// </summary>
        bool first;
        /// <summary>
        /// With "Hide on start" checked, the first activation hides the form and starts timerhide.
        /// </summary>
        private void MainForm_Activated(object sender, EventArgs e)
        {
            if (hider.Checked && !first)
            {
                Hide();
                timerhide.Enabled = true;
                first = true;
            }

        }

        /// <summary>
        /// Runs once: shows and hides the form again, then stops and disposes timerhide.
        /// </summary>
        private void timerhide_Tick(object sender, EventArgs e)
        {
            Show();
            Hide();
            timerhide.Enabled = false;
            timerhide.Dispose();
        }

        /// <summary>
        /// Record, Play and Stop are disabled while one of the two System children is selected; any
        /// other node enables them.
        /// </summary>
        private void GView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if ((GView.SelectedNode.Text == mm.Find("Other w/o Caller ID")) || (GView.SelectedNode.Text == mm.Find("Other w/o rules")))
            {
                button1.Enabled = false;
                button2.Enabled = false;
                button3.Enabled = false;

            }
            else
            {
                button1.Enabled = true;
                button2.Enabled = true;
                button3.Enabled = true;

            }
        }

        private void menuItem24_Click(object sender, EventArgs e)
        {
            if ((openFileDialog.ShowDialog() == DialogResult.OK) && (GView.SelectedNode != null) && (File.Exists(openFileDialog.FileName)))
            {
                // An existing template is replaced.
                File.Copy(openFileDialog.FileName, Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\templates\\" + md5(GView.SelectedNode.Text) + ".wav", true);
            }
        }

        /// <summary>
        /// Downloads the text at a fixed web address, joins all its lines and shows them beside
        /// label1's text; any failure shows "Error!".
        /// </summary>
        private void menuItem29_Click(object sender, EventArgs e)
        {
            try
            {
                System.Net.WebRequest request = System.Net.WebRequest.Create("http://www.answerphone-app.example/last.php");
                System.Net.WebResponse response = request.GetResponse();
                System.IO.StreamReader reader = new System.IO.StreamReader(response.GetResponseStream());
                string output = reader.ReadLine();
                string actual = output;
                // The last ReadLine returns null, and adding null to a string adds nothing.
                while (output != null)
                {
                    output = reader.ReadLine();
                    actual += output;
                }
                MessageBox.Show(mm.Find("Current: ") + label1.Text + "\r\n" + actual);
                reader.Close();
                response.Close();
            }
            catch
            {
                MessageBox.Show("Error!");
            }
        }

        /// <summary>
        /// Creates the link when the file is absent and deletes it when present, going by the file
        /// rather than by the box's checked state.
        /// </summary>
        private void checkBox1_Click(object sender, EventArgs e)
        {
            if (!GetShortCut())
            {
                CreateShortCut();
            }
            else
            {
                DeleteShortCut();
            }
        }
    }
}
