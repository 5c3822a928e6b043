// Stand-in for Microsoft.WindowsMobile.Status: the phone's state properties, read from the
// stand-in device, and their Changed events.
using System;
using Stubs;

namespace Microsoft.WindowsMobile.Status
{
    public enum SystemProperty
    {
        PhoneTalkingCallerName = 41,
        PhoneIncomingCall = 73,
        PhoneCallCalling = 74,
        PhoneCallTalking = 80,
        PhoneIncomingCallerName = 101,
        PhoneIncomingCallerNumber = 103
    }

    /// <summary>
    /// Carries no NewValue here, unlike the Windows Mobile ChangeEventArgs, so handlers must read
    /// the state themselves.
    /// </summary>
    public class ChangeEventArgs : EventArgs
    {
    }

    public delegate void ChangeEventHandler(object sender, ChangeEventArgs args);

    public class SystemState
    {
        public SystemState(SystemProperty property)
        {
            Property = property;
            Device.Register(this);
        }
        internal SystemProperty Property { get; private set; }
        public event ChangeEventHandler Changed;
        internal void Raise()
        {
            if (Changed != null) Changed(this, new ChangeEventArgs());
        }
        public static object GetValue(SystemProperty property) { return Device.GetValue(property); }
        public static bool PhoneIncomingCall { get { return Device.State == PhoneState.Ringing; } }
        public static bool PhoneCallTalking { get { return Device.State == PhoneState.Talking; } }
    }
}
