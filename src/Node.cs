using System.Collections.Generic;
using Foundation;

namespace OLMWizardforMac
{
    /// <summary>
    /// One row of the folder tree. Type is "Root", "dir", "file" (an archive) or "olmdir" (a folder
    /// inside an archive, whose archive is PST). State 2 is ticked, 0 unticked.
    /// </summary>
    public class Node : NSObject
    {
        public Node(string name, string path, string type, string pst)
        {
            Name = name;
            Path = path;
            Type = type;
            PST = pst;
        }

        public string Name { get; set; }
        public string Path { get; set; }
        public string Type { get; set; }
        public string PST { get; set; }
        public int State { get; set; }
        public Node Parent { get; set; }
        public List<Node> Tab2TableList { get; } = new List<Node>();

        public bool IsItemGroup
        {
            get { return Tab2TableList.Count > 0; }
        }

        public Node[] leaf
        {
            get { return Tab2TableList.ToArray(); }
        }
    }
}
