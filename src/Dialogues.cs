using System;
using System.IO;
using ActivationServer;
using AppKit;
using Foundation;

namespace CalnoTro
{
    /// <summary>The about sheet, shown by the "aboutus" segue.</summary>
    [Register("AboutUsDialogue")]
    public class AboutUsDialogue : NSViewController
    {
        public AboutUsDialogue(IntPtr handle) : base(handle)
        {
        }

        public NSViewController Presentor { get; set; }

        [Action("closeClick:")]
        void closeClick(NSObject sender)
        {
            Presentor.DismissViewController(this);
        }
    }

    /// <summary>
    /// The activation sheet, shown by the "activation" segue. The key goes to the licence server;
    /// on its acceptance the product level is written to the config file and HideActButton is
    /// raised.
    /// </summary>
    [Register("ActivationDialogue")]
    public class ActivationDialogue : NSViewController
    {
        public ActivationDialogue(IntPtr handle) : base(handle)
        {
        }

        public NSViewController Presentor { get; set; }

        public event EventHandler HideActButton;

        [Outlet]
        NSTextField licenseKey { get; set; }

        [Action("activateClick:")]
        void activateClick(NSObject sender)
        {
            string productType, reply;
            if (!LicenceServer.Activate(licenseKey.StringValue, out productType, out reply))
            {
                var msg = new NSAlert()
                {
                    MessageText = "Activation failed",
                    InformativeText = reply,
                    Icon = NSImage.ImageNamed(NSImageName.Caution)
                };
                msg.RunModal();
                return;
            }
            Directory.CreateDirectory(variables.configfilepath);
            File.WriteAllText(variables.configfilepathwithname, Security.Encrypt("ProType:" + productType, variables.encdeckey) + Environment.NewLine);
            HideActButton?.Invoke(this, EventArgs.Empty);
            Presentor.DismissViewController(this);
        }

        [Action("cancelClick:")]
        void cancelClick(NSObject sender)
        {
            Presentor.DismissViewController(this);
        }
    }
}
