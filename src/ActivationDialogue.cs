using System;
using AppKit;
using Foundation;

namespace OLMWizardforMac
{
    [Register("ActivationDialogue")]
    public class ActivationDialogue : NSViewController
    {
        public ActivationDialogue(IntPtr handle) : base(handle)
        {
        }

        public event EventHandler HideActButton;

        public NSViewController Presentor { get; set; }
    }
}
