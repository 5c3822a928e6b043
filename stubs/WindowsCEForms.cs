// Stand-in for Microsoft.WindowsCE.Forms: the soft input panel, and the phone's notification
// bubble shown as a small top-most window.
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Stubs;

namespace Microsoft.WindowsCE.Forms
{
    public class InputPanel
    {
        /// <summary>
        /// Only a stored flag: setting it shows or hides no soft keyboard, as the real InputPanel
        /// does.
        /// </summary>
        public bool Enabled { get; set; }
    }

    public class ResponseSubmittedEventArgs : EventArgs
    {
        public ResponseSubmittedEventArgs(string response) { Response = response; }
        public string Response { get; private set; }
    }

    public delegate void ResponseSubmittedEventHandler(object sender, ResponseSubmittedEventArgs e);

    public class Notification
    {
        Form window;
        public string Caption { get; set; }
        public string Text { get; set; }
        public Icon Icon { get; set; }
        /// <summary>
        /// Stored but never read, so the bubble stays until closed; on Windows Mobile the bubble
        /// hides after this many seconds.
        /// </summary>
        public int InitialDuration { get; set; }
        public event ResponseSubmittedEventHandler ResponseSubmitted;

        public bool Visible
        {
            get { return window != null; }
            set
            {
                if (window != null) window.Close();
                window = null;
                if (value) Show();
            }
        }

        /// <summary>The text without its tags, and a button for each input, named by its value.</summary>
        void Show()
        {
            string text = Regex.Replace(Regex.Replace(Text ?? "", "<br>", "\n"), "<[^>]*>", "");
            Match action = Regex.Match(Text ?? "", "action=['\"]?([^'\"\\s>]+)");
            window = new Form();
            window.Text = Caption;
            window.TopMost = true;
            window.ShowInTaskbar = false;
            window.ClientSize = new Size(220, 80);
            Label label = new Label();
            label.Text = text;
            label.Dock = DockStyle.Top;
            label.Height = 44;
            window.Controls.Add(label);
            int left = 4;
            foreach (Match input in Regex.Matches(Text ?? "", "<input([^>]*)>"))
            {
                Button button = new Button();
                button.Text = Regex.Match(input.Value, "value=['\"]([^'\"]*)['\"]").Groups[1].Value;
                button.SetBounds(left, 48, 100, 26);
                left += 106;
                if (Regex.IsMatch(input.Value, "type=['\"]?submit"))
                    button.Click += delegate
                    {
                        if (ResponseSubmitted != null) ResponseSubmitted(this, new ResponseSubmittedEventArgs(action.Groups[1].Value));
                    };
                else
                    button.Click += delegate { Visible = false; };
                window.Controls.Add(button);
            }
            Device.Print("notification: " + text.Replace("\n", " ").Trim());
            window.Show();
        }
    }
}
