/*
 * Extension methods that shift a tree node one place up or down among its siblings. They use the
 * parent's child collection, or the tree view's root collection for a top-level node. Each removes
 * the node, reinserts it at the neighbouring index, reselects it and reports whether it moved.
 */
namespace ConfigEditor
{
    public static class Extensions
    {
        public static bool MoveUp(this System.Windows.Forms.TreeNode node)
        {
            bool bIsMoved = false;

            System.Windows.Forms.TreeNode parentNode = node.Parent;
            System.Windows.Forms.TreeView tvw = node.TreeView;
            if (parentNode != null)
            {
                int nPos = parentNode.Nodes.IndexOf(node);
                // Index 0 is already first, so nothing moves.
                if (nPos > 0)
                {
                    parentNode.Nodes.RemoveAt(nPos);
                    // After removal the later siblings shift down one. A node taken from index 2
                    // and inserted at 1 lands before the sibling that was at 1.
                    parentNode.Nodes.Insert(nPos - 1, node);
                    // Reselects the node after it was taken out and put back, so the selection
                    // follows it.
                    node.TreeView.SelectedNode = node;
                    bIsMoved = true;
                }
            }
            else
            {
                // If this is a root node...
                if ((tvw != null) && (tvw.Nodes.Contains(node)))
                {
                    int nPos = tvw.Nodes.IndexOf(node);
                    if (nPos > 0)
                    {
                        tvw.Nodes.RemoveAt(nPos);
                        tvw.Nodes.Insert(nPos - 1, node);
                        node.TreeView.SelectedNode = node;
                        bIsMoved = true;
                    }
                }
            }

            // False when the node was already first or belongs to no tree view.
            return bIsMoved;
        }

        public static bool MoveDown(this System.Windows.Forms.TreeNode node)
        {
            bool bIsMoved = false;

            System.Windows.Forms.TreeNode parentNode = node.Parent;
            System.Windows.Forms.TreeView tvw = node.TreeView;
            if (parentNode != null)
            {
                int nPos = parentNode.Nodes.IndexOf(node);
                // A node at the last index, Count - 1, stays put.
                if (nPos < parentNode.Nodes.Count - 1)
                {
                    parentNode.Nodes.RemoveAt(nPos);
                    // A node taken from index 1 of four leaves three. Inserting it at 2 puts it
                    // after the sibling that was at index 2.
                    parentNode.Nodes.Insert(nPos + 1, node);
                    node.TreeView.SelectedNode = node;
                    bIsMoved = true;
                }
            }
            else
            {
                // If this is a root node...
                if ((tvw != null) && (tvw.Nodes.Contains(node)))
                {
                    int nPos = tvw.Nodes.IndexOf(node);
                    if(nPos < tvw.Nodes.Count - 1)
                    {
                        tvw.Nodes.RemoveAt(nPos);
                        tvw.Nodes.Insert(nPos + 1, node);
                        node.TreeView.SelectedNode = node;
                        bIsMoved = true;
                    }
                }
            }

            // False when the node was already last or belongs to no tree view.
            return bIsMoved;
        }
    }
}
