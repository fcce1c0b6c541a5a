namespace OLMWizardforMac
{
    /// <summary>
    /// A file or folder that the user chose on the first tab.
    /// </summary>
    public class SelectedPath
    {
        public SelectedPath(string path, string name, bool folder)
        {
            MBOXPath = path;
            Name = name;
            isFolder = folder;
        }

        public string MBOXPath { get; set; }
        public string Name { get; set; }
        public bool isFolder { get; set; }
    }
}
