using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DeviceApplication3;
using Stubs;

namespace Tests
{
    /// <summary>Starts MainForm as Main does, in a clean program folder, and reaches its parts.</summary>
    static class App
    {
        public static string Dir { get { return Path.GetDirectoryName(typeof(MainForm).Assembly.Location); } }

        public static string File(string name) { return Path.Combine(Dir, name); }

        public static void Clean()
        {
            foreach (string name in new[] { "records.dat", "rules.dat", "iSecretary.cfg", "events.dat", "lang.txt" })
                System.IO.File.Delete(File(name));
            foreach (string dir in new[] { "records", "backgrounds", "device" })
                if (Directory.Exists(File(dir))) Directory.Delete(File(dir), true);
            foreach (string wav in Directory.GetFiles(File("templates")))
                if (Path.GetFileName(wav) != "beep.wav") System.IO.File.Delete(wav);
            Device.Reset();
            MainForm.Eventss.Clear();
            output = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(output));
        }

        static StringWriter output;

        /// <summary>The device lines printed since Clean, without their "device: ".</summary>
        public static string[] Log()
        {
            return output.ToString().Split('\n').Where(l => l.StartsWith("device: ")).Select(l => l.Substring(8)).ToArray();
        }

        /// <summary>The file that MainForm keeps for a text, e.g. Wav(f, "templates", "Ann").</summary>
        public static string Wav(MainForm f, string folder, string text)
        {
            return Dir + "\\" + folder + "\\" + (string)Call(f, "md5", text) + ".wav";
        }

        /// <summary>Runs open, which shows a modal box or file dialog, and closes that box from inside its
        /// loop (with its accept button where ok is set); returns the box's message.</summary>
        public static string Dismiss(Action open, bool ok = false)
        {
            string text = null;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += delegate
            {
                Form box = Application.OpenForms.Cast<Form>().LastOrDefault(w => w.Modal);
                if (box == null) return;
                timer.Stop();
                FieldInfo message = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                text = message != null ? (string)message.GetValue(box) : box.Text;
                if (ok) box.AcceptButton.PerformClick();
                else box.Close();
            };
            timer.Start();
            open();
            timer.Dispose();
            return text;
        }

        /// <summary>Runs an action on another thread after a while, as the phone's user or caller would.</summary>
        public static void Later(int ms, Action action)
        {
            new Thread(() => { Thread.Sleep(ms); action(); }).Start();
        }

        public static MainForm Start()
        {
            MainForm form = new MainForm();
            form.Show();
            Pump(200);
            return form;
        }

        public static void Pump(int ms)
        {
            Until(() => false, ms);
        }

        public static bool Until(Func<bool> done, int ms = 8000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                if (done()) return true;
                Thread.Sleep(10);
            }
            return false;
        }

        public static T Get<T>(object o, string field)
        {
            Type type = o.GetType();
            while (type.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance) == null) type = type.BaseType;
            return (T)type.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
        }

        public static object Call(object o, string method, params object[] args)
        {
            return o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(o, args);
        }

        public static void Click(object o, string handler)
        {
            Call(o, handler, null, EventArgs.Empty);
        }
    }
}
