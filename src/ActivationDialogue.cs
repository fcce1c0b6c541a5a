using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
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

        [Outlet]
        private NSTextField licenseKey { get; set; }

        /// <summary>
        /// The licence server answers a key it activates with the edition's product type, "2" or
        /// "3". That type is written to the config file as the entry "PType:&lt;type&gt;"; any other
        /// answer leaves everything as it was.
        /// </summary>
        [Action("activateClick:")]
        private void activateClick(NSObject sender)
        {
            string key = licenseKey.StringValue.Trim();
            if (key.Length == 0)
            {
                ShowAlert("Please enter the licence key.");
                return;
            }
            string answer;
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    HttpResponseMessage response = client.PostAsync(variables.activationUrl, new FormUrlEncodedContent(new Dictionary<string, string> { { "key", key } })).GetAwaiter().GetResult();
                    answer = response.IsSuccessStatusCode ? response.Content.ReadAsStringAsync().GetAwaiter().GetResult().Trim() : "";
                }
            }
            catch (Exception e)
            {
                Log.WriteErrorLog(" " + e.Message + " in ActivationDialogue.activateClick");
                ShowAlert("Unable to reach the activation server. Please check your internet connection.");
                return;
            }
            if (answer != "2" && answer != "3")
            {
                ShowAlert("Activation failed. Please check the licence key.");
                return;
            }
            Directory.CreateDirectory(variables.configfilepath);
            File.WriteAllText(variables.configfilepathwithname, Security.Encrypt("PType:" + answer, variables.encdeckey) + "\n");
            HideActButton?.Invoke(this, EventArgs.Empty);
            Presentor.DismissViewController(this);
        }

        [Action("cancelClick:")]
        private void cancelClick(NSObject sender)
        {
            Presentor.DismissViewController(this);
        }

        private void ShowAlert(string message)
        {
            NSAlert alert = new NSAlert()
            {
                AlertStyle = NSAlertStyle.Critical,
                MessageText = message,
                Icon = NSImage.ImageNamed(NSImageName.Caution)
            };
            alert.RunModal();
        }
    }
}
