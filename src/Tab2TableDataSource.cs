/*
 * Serves a Node tree: a null item means the hidden root, whose children are this Tab2TableList,
 * and any other item lists its own children.
 */
using System.Collections.Generic;
using AppKit;
using Foundation;

namespace OLMWizardforMac
{
    public class Tab2TableDataSource : NSOutlineViewDataSource
    {
        public List<Node> Tab2TableList = new List<Node>();

        public override nint GetChildrenCount(NSOutlineView outlineView, NSObject item)
        {
            return item == null ? Tab2TableList.Count : ((Node)item).Tab2TableList.Count;
        }

        public override NSObject GetChild(NSOutlineView outlineView, nint childIndex, NSObject item)
        {
            return item == null ? Tab2TableList[(int)childIndex] : ((Node)item).Tab2TableList[(int)childIndex];
        }

        public override bool ItemExpandable(NSOutlineView outlineView, NSObject item)
        {
            // Assumes a real node, since there is no null check; a node is expandable exactly when
            // it has a child.
            return ((Node)item).IsItemGroup;
        }
    }
}
