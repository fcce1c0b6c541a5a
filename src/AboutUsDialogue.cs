using System;
using System.Reflection;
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

        [Outlet]
        private NSTextField productName { get; set; }

        [Outlet]
        private NSTextField version { get; set; }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            productName.StringValue = variables.productType == "2" ? variables.personalProductName
                : variables.productType == "3" ? variables.businessProductName : variables.demoProductName;
            version.StringValue = "Version " + Assembly.GetExecutingAssembly().GetName().Version;
        }

        [Action("closeClick:")]
        private void closeClick(NSObject sender)
        {
            Presentor.DismissViewController(this);
        }
    }
}
