// Stand-in for the phone itself: its call state, keys, speaker, microphone and device folder.
// The program's SystemState, Phone, audio and Outlook stand-ins all work through it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.WindowsMobile.Status;

namespace Stubs
{
    public enum PhoneState { Idle, Ringing, Talking }

    public static class Device
    {
        delegate void KeyHandler(byte vk, byte scan, int flags, int extra);
        [DllImport("coredll.dll")]
        static extern void device_register(KeyHandler handler, IntPtr icon, string startup);

        static readonly object sync = new object();
        static readonly List<SystemState> states = new List<SystemState>();
        static KeyHandler keys = new KeyHandler(Key);
        static Control dispatcher;
        static Thread console;

        public static PhoneState State { get; private set; }
        internal static string CallerNumber { get; private set; }
        internal static string CallerName { get; private set; }
        public static bool SpeakerOn { get; private set; }
        public static bool MicMuted { get; private set; }

        public static string Folder
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("DEVICE_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "device");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static void Print(string line)
        {
            Console.WriteLine("device: " + line);
        }

        /// <summary>The first SystemState made (again after Reset) sets up the device on its thread.</summary>
        internal static void Register(SystemState state)
        {
            lock (sync)
            {
                if (dispatcher == null)
                {
                    // Making its handle ties the hidden control to this thread's message loop.
                    dispatcher = new Control();
                    _ = dispatcher.Handle;
                    device_register(keys, System.Drawing.SystemIcons.Application.Handle, Path.Combine(Folder, "StartUp"));
                    if (console == null)
                    {
                        console = new Thread(ReadConsole);
                        console.IsBackground = true;
                        console.Start();
                    }
                }
                states.Add(state);
            }
        }

        /// <summary>For tests: the phone is idle, and the SystemStates made so far hear nothing more.</summary>
        public static void Reset()
        {
            lock (sync)
            {
                states.Clear();
                dispatcher = null;
                State = PhoneState.Idle;
                CallerNumber = CallerName = null;
                SpeakerOn = MicMuted = false;
            }
        }

        /// <summary>
        /// Only these five properties are answered. Any other, including PhoneTalkingCallerName
        /// (41), reads as null here, while Windows Mobile gives the name of the party being talked
        /// to.
        /// </summary>
        internal static object GetValue(SystemProperty property)
        {
            switch ((int)property)
            {
                case 73: return State == PhoneState.Ringing;
                case 74: return State == PhoneState.Talking;
                case 80: return State == PhoneState.Talking;
                case 101: return CallerName;
                case 103: return CallerNumber;
                default: return null;
            }
        }

        /// <summary>An incoming call; number null for no caller ID, name null for none.</summary>
        public static void Ring(string number, string name)
        {
            lock (sync)
            {
                if (State != PhoneState.Idle) return;
                State = PhoneState.Ringing;
                CallerNumber = number;
                CallerName = name;
            }
            Print("ringing: " + (number ?? "no caller ID") + (name == null ? "" : " " + name));
            Raise(73);
        }

        /// <summary>The user presses TALK.</summary>
        public static void Answer()
        {
            lock (sync)
            {
                if (State != PhoneState.Ringing) return;
                State = PhoneState.Talking;
            }
            Print("call answered");
            Raise(80);
        }

        /// <summary>The other side hangs up, or the user presses END.</summary>
        public static void HangUp()
        {
            PhoneState was;
            lock (sync)
            {
                was = State;
                State = PhoneState.Idle;
                if (was == PhoneState.Talking) MicMuted = false;
            }
            if (was == PhoneState.Ringing) Print("ringing stopped");
            if (was == PhoneState.Talking)
            {
                Print("call ended");
                Raise(80);
            }
        }

        /// <summary>An outgoing call, answered at once by the far side.</summary>
        internal static void Call(string number)
        {
            // There is no dialing stage: the state goes straight from Idle to Talking. As a
            // result, PhoneCallCalling only ever reads true together with talking, while Windows
            // Mobile reports it while an outgoing call is still connecting.
            lock (sync)
            {
                if (State != PhoneState.Idle) return;
                State = PhoneState.Talking;
            }
            Print("calling " + number);
            Raise(74);
            Print("call answered");
            Raise(80);
        }

        internal static void ToggleSpeaker()
        {
            SpeakerOn = !SpeakerOn;
            Print("speaker " + (SpeakerOn ? "on" : "off"));
        }

        internal static void Mute()
        {
            MicMuted = true;
            Print("microphone muted");
        }

        static void Key(byte vk, byte scan, int flags, int extra)
        {
            if ((flags & 2) != 0) return;
            if (vk == 0x72) Answer();
            if (vk == 0x73) HangUp();
            if (vk == 0x7F) ToggleSpeaker();
        }

        /// <summary>Changed events run on the first SystemState's thread, after what runs there now.</summary>
        static void Raise(int property)
        {
            Control target;
            SystemState[] listeners;
            lock (sync)
            {
                target = dispatcher;
                listeners = states.ToArray();
            }
            if (target == null) return;
            target.BeginInvoke(new MethodInvoker(delegate
            {
                foreach (SystemState state in listeners)
                    if ((int)state.Property == property) state.Raise();
            }));
        }

        static void ReadConsole()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                if (words[0] == "ring" && words.Length > 1) Ring(words[1] == "-" ? null : words[1], words.Length > 2 ? words[2] : null);
                else if (words[0] == "answer") Answer();
                else if (words[0] == "hangup") HangUp();
                else Print("commands: ring NUMBER [NAME...], answer, hangup");
            }
        }
    }
}
