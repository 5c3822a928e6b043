/*
 * Checks scheduled events: the sms_voice dialog that adds and removes entries in the static
 * MainForm.Eventss list, and SmsTimer_Tick, which sends due SMS or places a voice call. Due queues
 * an event for Ann dated one minute ago, so the next tick treats it as due. Sent reads the stub
 * device's sent-SMS file and returns an empty array when no SMS was sent.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DeviceApplication3;
using Stubs;
using Xunit;
using static Tests.App;

namespace Tests
{
    public class EventTests
    {
        public EventTests() { Clean(); }

        static MainForm.Event Due(string phone, string sms, string voice = "")
        {
            // The Date is one minute in the past, which makes the event due on the very next tick.
            MainForm.Event e = new MainForm.Event { name = "Ann", phone = phone, smstext = sms, voicemessage = voice, Date = DateTime.Now.AddMinutes(-1) };
            MainForm.Eventss.Add(e);
            return e;
        }

        static string[] Sent()
        {
            string file = App.File("device/sent-sms.txt");
            return System.IO.File.Exists(file) ? System.IO.File.ReadAllLines(file) : new string[0];
        }

        [Fact]
        public void DialogAddsRefusesAndDeletesEvents()
        {
            sms_voice dialog = new sms_voice();
            dialog.Show();
            Get<TextBox>(dialog, "EventName").Text = "Ann";
            Get<TextBox>(dialog, "SmsText").Text = "Hello";
            Click(dialog, "button2_Click");
            // Without a phone number, the add is refused and Eventss stays empty.
            Assert.Empty(MainForm.Eventss);
            Get<TextBox>(dialog, "EventPhone").Text = "5550100";
            Get<TextBox>(dialog, "VoiceMessage").Text = "/tmp/v.wav";
            // Seconds are set to 5, but the stored Date reads 03:04:00, so the dialog keeps only
            // minutes.
            Get<DateTimePicker>(dialog, "EventDate").Value = new DateTime(2027, 1, 2, 3, 4, 5);
            Click(dialog, "button2_Click");
            Get<TextBox>(dialog, "EventPhone").Text = "5550101";
            Click(dialog, "button2_Click");
            MainForm.Event e = MainForm.Eventss[0];
            Assert.Equal("Ann|5550100|Hello|/tmp/v.wav|False|2027-01-02 03:04:00",
                string.Join("|", e.name, e.phone, e.smstext, e.voicemessage, e.sent, e.Date.ToString("yyyy-MM-dd HH:mm:ss")));
            ListView list = Get<ListView>(dialog, "EventsList");
            // The row shows the date to the minute, the name, the phone and "No" for an unsent
            // event.
            Assert.Equal("2027-01-02 03:04|Ann|5550100|No", string.Join("|", list.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text)));
            list.Items[0].Selected = true;
            Click(dialog, "button3_Click");
            Assert.Equal("5550101", MainForm.Eventss.Single().phone);
            Assert.Single(list.Items);
            dialog.Dispose();
        }

        [Fact]
        public void DueSmsIsSentInPartsAndSaved()
        {
            MainForm f = Start();
            // This event is an hour away, so the tick must skip it.
            MainForm.Event later = new MainForm.Event { name = "Bob", phone = "5550101", smstext = "x", voicemessage = "", Date = DateTime.Now.AddHours(1) };
            MainForm.Eventss.Add(later);
            Due("5550100", new string('a', 160) + new string('b', 40));
            Click(f, "SmsTimer_Tick");
            // Substring(20) skips a fixed 20-character prefix on each line. The 200-character text
            // is sent as a 160-character part and a 40-character part.
            Assert.Equal(new[] { "Ann\t5550100\t" + new string('a', 160), "Ann\t5550100\t" + new string('b', 40) }, Sent().Select(l => l.Substring(20)));
            Assert.Contains("SMS to 5550100: " + new string('b', 40), Log());
            Assert.Equal(new[] { "False", "True" }, System.IO.File.ReadAllLines(App.File("events.dat")).Where((l, i) => i % 6 == 5));
            f.Dispose();
        }

        [Fact]
        public void SmsPartsFollowTheTextLength()
        {
            MainForm f = Start();
            foreach (string text in new[] { new string('a', 159), new string('a', 160), new string('a', 161), new string('é', 81) })
            {
                Due("5550100", text);
                Click(f, "SmsTimer_Tick");
            }
            // Plain texts split at 160 characters: 161 gives 160 and 1. Eighty-one 'é' characters
            // split at 80, giving 80 and 1.
            Assert.Equal(new[] { 159, 160, 160, 1, 80, 1 }, Sent().Select(l => l.Split('\t')[3].Length));
            f.Dispose();
        }

        [Fact]
        public void VoiceMessageIsCalledPlayedAndDeleted()
        {
            MainForm f = Start();
            string message = App.File("device/message.wav");
            System.IO.File.Copy(App.File("templates/beep.wav"), message);
            Due("5550100", "", message);
            Click(f, "SmsTimer_Tick");
            Assert.True(Until(() => !System.IO.File.Exists(message)));
            Assert.Equal(new[] { "calling 5550100", "call answered", "speaker on", "playing " + message, "speaker off", "call ended" },
                Log().Select(l => l.Split(new[] { " (" }, 2, 0)[0]));
            Assert.Equal(PhoneState.Idle, Device.State);
            Assert.True(MainForm.Eventss[0].sent);
            f.Dispose();
        }
    }
}
