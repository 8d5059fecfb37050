using System.Windows.Forms;

namespace EvvoNia
{
    /// <summary>
    /// The tree view the editors draw the configuration in.
    /// </summary>
    public class NativeTreeView : TreeView
    {
    }
}
