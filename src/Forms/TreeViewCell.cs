/*
 * Base of the cells of a TreeView: the node the cell shows is its binding context.
 */
using Xamarin.Forms;

namespace ZalveTo.Recruitment.Forms
{
    public class TreeViewCell : ViewCell
    {
        public TreeNode Node => BindingContext as TreeNode;
    }
}
