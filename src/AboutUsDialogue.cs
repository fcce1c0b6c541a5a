using System;
using AppKit;
using Foundation;

namespace OLMWizardforMac
{
    [Register("AboutUsDialogue")]
    public class AboutUsDialogue : NSViewController
    {
        public AboutUsDialogue(IntPtr handle) : base(handle)
        {
        }

        public NSViewController Presentor { get; set; }
    }
}
