/*
 * Registers an application delegate with the Objective-C runtime; its launch and termination
 * callbacks are empty.
 */
using Foundation;

namespace CalnoTro
{
    [Register("AppDelegate")]
    public class AppDelegate : AppKit.NSApplicationDelegate
    {
        public AppDelegate()
        {
        }

        public override void DidFinishLaunching(NSNotification notification)
        {
        }

        public override void WillTerminate(NSNotification notification)
        {
        }
    }
}
