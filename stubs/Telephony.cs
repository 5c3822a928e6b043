// Stand-in for Microsoft.WindowsMobile.Telephony: calls placed on the stand-in device.
using Stubs;

namespace Microsoft.WindowsMobile.Telephony
{
    public class Phone
    {
        public void Talk(string number) { Device.Call(number); }
        public void Talk(string number, bool prompt) { Device.Call(number); }
    }
}
