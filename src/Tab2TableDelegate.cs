/*
 * Builds a check box for each node; a click pushes the new state down the subtree, then rebuilds
 * every box from its node.
 */
using AppKit;
using Foundation;

namespace OLMWizardforMac
{
    /// <summary>
    /// Each node shows as a check box. Ticking or unticking a node sets it and every node under it.
    /// </summary>
    public class Tab2TableDelegate : NSOutlineViewDelegate
    {
        private readonly Tab2TableDataSource DataSource;

        public Tab2TableDelegate(Tab2TableDataSource datasource)
        {
            DataSource = datasource;
        }

        public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
        {
            Node node = (Node)item;
            NSButton check = new NSButton();
            check.SetButtonType(NSButtonType.Switch);
            check.Title = node.Name;
            // Only State 2 shows ticked; any other value, including 1, shows unticked.
            check.State = node.State == 2 ? NSCellStateValue.On : NSCellStateValue.Off;
            check.Activated += (sender, e) =>
            {
                SetState(node, check.State == NSCellStateValue.On ? 2 : 0);
                // Reloading rebuilds the children's boxes, which would otherwise still show their
                // old State.
                outlineView.ReloadData();
            };
            return check;
        }

        /// <summary>
        /// Parents are left unchanged, even when every child now differs from them.
        /// </summary>
        private void SetState(Node node, int state)
        {
            node.State = state;
            foreach (Node child in node.Tab2TableList)
            {
                SetState(child, state);
            }
        }
    }
}
