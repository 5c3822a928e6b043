using System;
using System.Drawing;

namespace iSecretary
{
    /// <summary>
    /// The tray icon, over System.Windows.Forms.NotifyIcon: Add shows it, Modify changes its
    /// picture, Remove hides it, and a click on it raises Click.
    /// </summary>
    public class NotifyIcon
    {
        System.Windows.Forms.NotifyIcon trayIcon = new System.Windows.Forms.NotifyIcon();
        public event EventHandler Click;
        public NotifyIcon()
        {
            trayIcon.Text = "iSecretary";
            trayIcon.Click += new EventHandler(trayIcon_Click);
        }
        public void Add(IntPtr hIcon)
        {
            trayIcon.Icon = Icon.FromHandle(hIcon);
            trayIcon.Visible = true;
        }
        public void Modify(IntPtr hIcon)
        {
            trayIcon.Icon = Icon.FromHandle(hIcon);
        }
        public void Remove()
        {
            trayIcon.Visible = false;
        }
        private void trayIcon_Click(object sender, EventArgs e)
        {
            if (Click != null) Click(this, e);
        }
    }
}
