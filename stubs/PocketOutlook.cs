// Stand-in for Microsoft.WindowsMobile.PocketOutlook: contacts from the device folder's
// contacts.txt, and SMS appended to its sent-sms.txt.
using System;
using System.Collections.Generic;
using System.IO;
using Stubs;

namespace Microsoft.WindowsMobile.PocketOutlook
{
    public class Contact
    {
        public string FileAs { get; set; }
    }

    public class ContactCollection
    {
        public List<Contact> Items = new List<Contact>();
    }

    public class OutlookSession : IDisposable
    {
        public OutlookSession()
        {
            Contacts = new ContactCollection();
            string file = Path.Combine(Device.Folder, "contacts.txt");
            if (File.Exists(file))
                foreach (string line in File.ReadAllLines(file))
                    if (line.Trim().Length > 0) Contacts.Items.Add(new Contact { FileAs = line.Trim() });
        }
        public ContactCollection Contacts { get; private set; }
        public void Dispose() { }
    }

    public class Recipient
    {
        public Recipient(string name, string address) { Name = name; Address = address; }
        public string Name { get; private set; }
        public string Address { get; private set; }
    }

    public class SmsMessage
    {
        public List<Recipient> To = new List<Recipient>();
        public string Body { get; set; }
        public bool RequestDeliveryReport { get; set; }
        /// <summary>
        /// RequestDeliveryReport is kept but ignored, and no delivery report ever comes; on Windows
        /// Mobile, setting it asks the network for one.
        /// </summary>
        public void Send()
        {
            foreach (Recipient r in To)
            {
                File.AppendAllText(Path.Combine(Device.Folder, "sent-sms.txt"),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + r.Name + "\t" + r.Address + "\t" + Body + "\n");
                Device.Print("SMS to " + r.Address + ": " + Body);
            }
        }
    }
}
