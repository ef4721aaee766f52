/*
 * Starts the Cocoa app by initializing AppKit, then running its main loop.
 */
using AppKit;

namespace CalnoTro
{
    static class MainClass
    {
        static void Main(string[] args)
        {
            NSApplication.Init();
            NSApplication.Main(args);
        }
    }
}
