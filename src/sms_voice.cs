/*
 * Edits the shared MainForm.Eventss list from a small form. The constructor builds the controls,
 * then passes every caption through mm.Find, then fills the list. Add and Delete change Eventss
 * directly and then rebuild every row from it. As a result, row i of EventsList is always
 * Eventss[i].
 */
using System;
using System.Windows.Forms;
using iSecretary;

namespace DeviceApplication3
{
    /// <summary>
    /// The "Events && VMail" dialog: lists MainForm.Eventss, adds an event (name, phone number,
    /// date and time, SMS text, voice message .wav) and deletes the selected one. SmsTimer_Tick
    /// sends the events and SaveAll stores them; this dialog only edits the list.
    /// </summary>
    public class sms_voice : Form
    {
        multil mm = new multil();
        ListView EventsList;
        ColumnHeader columnDate;
        ColumnHeader columnName;
        ColumnHeader columnPhone;
        ColumnHeader columnSent;
        Label label1;
        TextBox EventName;
        Label label2;
        TextBox EventPhone;
        Label label3;
        DateTimePicker EventDate;
        Label label4;
        TextBox SmsText;
        Label label5;
        TextBox VoiceMessage;
        Button button1;
        Button button2;
        Button button3;
        OpenFileDialog openFileDialog;

        public sms_voice()
        {
            InitializeComponent();
            // Translater must run after InitializeComponent, because it rewrites the captions that
            // the designer code has just set.
            Translater();
            FillList();
        }

        public void Translater()
        {
            Text = mm.Find(Text);
            // Only the form's direct children are walked; column headers are not controls, so they
            // need the second loop.
            foreach (Control c in Controls)
            {
                c.Text = mm.Find(c.Text);
            }
            foreach (ColumnHeader column in EventsList.Columns)
            {
                column.Text = mm.Find(column.Text);
            }
        }

        private void InitializeComponent()
        {
            this.EventsList = new System.Windows.Forms.ListView();
            this.columnDate = new System.Windows.Forms.ColumnHeader();
            this.columnName = new System.Windows.Forms.ColumnHeader();
            this.columnPhone = new System.Windows.Forms.ColumnHeader();
            this.columnSent = new System.Windows.Forms.ColumnHeader();
            this.label1 = new System.Windows.Forms.Label();
            this.EventName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.EventPhone = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.EventDate = new System.Windows.Forms.DateTimePicker();
            this.label4 = new System.Windows.Forms.Label();
            this.SmsText = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.VoiceMessage = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.SuspendLayout();
            // 
            // EventsList
            // 
            this.EventsList.Columns.Add(this.columnDate);
            this.EventsList.Columns.Add(this.columnName);
            this.EventsList.Columns.Add(this.columnPhone);
            this.EventsList.Columns.Add(this.columnSent);
            this.EventsList.FullRowSelect = true;
            this.EventsList.Location = new System.Drawing.Point(3, 3);
            this.EventsList.Name = "EventsList";
            this.EventsList.Size = new System.Drawing.Size(234, 90);
            this.EventsList.View = System.Windows.Forms.View.Details;
            this.columnDate.Text = "Date";
            this.columnDate.Width = 90;
            this.columnName.Text = "Name";
            this.columnName.Width = 55;
            this.columnPhone.Text = "Phone";
            this.columnPhone.Width = 55;
            this.columnSent.Text = "Sent";
            this.columnSent.Width = 34;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(3, 99);
            this.label1.Size = new System.Drawing.Size(70, 20);
            this.label1.Text = "Name:";
            // 
            // EventName
            // 
            this.EventName.Location = new System.Drawing.Point(76, 97);
            this.EventName.Name = "EventName";
            this.EventName.Size = new System.Drawing.Size(161, 21);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(3, 123);
            this.label2.Size = new System.Drawing.Size(70, 20);
            this.label2.Text = "Phone #: ";
            // 
            // EventPhone
            // 
            this.EventPhone.Location = new System.Drawing.Point(76, 121);
            this.EventPhone.Name = "EventPhone";
            this.EventPhone.Size = new System.Drawing.Size(161, 21);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(3, 147);
            this.label3.Size = new System.Drawing.Size(70, 20);
            this.label3.Text = "Date: ";
            // 
            // EventDate
            // 
            this.EventDate.CustomFormat = "yyyy-MM-dd HH:mm";
            this.EventDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.EventDate.Location = new System.Drawing.Point(76, 145);
            this.EventDate.Name = "EventDate";
            this.EventDate.Size = new System.Drawing.Size(161, 21);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(3, 171);
            this.label4.Size = new System.Drawing.Size(70, 20);
            this.label4.Text = "SMS text:";
            // 
            // SmsText
            // 
            this.SmsText.Location = new System.Drawing.Point(76, 169);
            this.SmsText.Name = "SmsText";
            this.SmsText.Size = new System.Drawing.Size(161, 21);
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(3, 215);
            this.label5.Size = new System.Drawing.Size(73, 30);
            this.label5.Text = "Voice message:";
            // 
            // VoiceMessage
            // 
            this.VoiceMessage.Location = new System.Drawing.Point(76, 213);
            this.VoiceMessage.Name = "VoiceMessage";
            this.VoiceMessage.Size = new System.Drawing.Size(131, 21);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(211, 213);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(26, 21);
            this.button1.Text = "...";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(3, 240);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(72, 20);
            this.button2.Text = "Add";
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(165, 240);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(72, 20);
            this.button3.Text = "Delete";
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // openFileDialog
            // 
            this.openFileDialog.Filter = "WAV files|*.wav";
            // 
            // sms_voice
            // 
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.Controls.Add(this.EventsList);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.EventName);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.EventPhone);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.EventDate);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.SmsText);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.VoiceMessage);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button3);
            this.Name = "sms_voice";
            this.Text = "Events & VMail";
            this.ResumeLayout(false);
        }

        /// <summary>One row an event: date, name, phone, sent.</summary>
        private void FillList()
        {
            EventsList.Items.Clear();
            foreach (MainForm.Event Ev in MainForm.Eventss)
            {
                EventsList.Items.Add(new ListViewItem(new string[] { Ev.Date.ToString("yyyy-MM-dd HH:mm"), Ev.name, Ev.phone, mm.Find(Ev.sent ? "Yes" : "No") }));
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Cancel leaves the earlier path in the box.
            if (openFileDialog.ShowDialog() == DialogResult.OK) VoiceMessage.Text = openFileDialog.FileName;
        }

        /// <summary>
        /// Adds an event at the chosen minute. A phone number is required; the SMS text and the
        /// voice message may be left empty.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            // A blank or all-space phone number adds nothing and leaves the typed fields as they
            // are.
            if (EventPhone.Text.Trim().Length == 0) return;
            MainForm.Event Ev = new MainForm.Event();
            Ev.name = EventName.Text;
            Ev.phone = EventPhone.Text.Trim();
            Ev.smstext = SmsText.Text;
            Ev.voicemessage = VoiceMessage.Text;
            DateTime d = EventDate.Value;
            // Seconds and finer parts are dropped, so a picker value of 14:30:47.5 is stored as
            // 14:30:00, the minute the picker displays.
            Ev.Date = new DateTime(d.Year, d.Month, d.Day, d.Hour, d.Minute, 0);
            Ev.sent = false;
            MainForm.Eventss.Add(Ev);
            EventName.Text = "";
            EventPhone.Text = "";
            SmsText.Text = "";
            VoiceMessage.Text = "";
            FillList();
        }

        private void button3_Click(object sender, EventArgs e)
        {
            if (EventsList.SelectedIndices.Count > 0)
            {
                // Only the first selected row is removed. Its index is valid in Eventss because
                // FillList keeps the rows and the list in the same order.
                MainForm.Eventss.RemoveAt(EventsList.SelectedIndices[0]);
                FillList();
            }
        }
    }
}
