/*
 * A list that shows a tree: the rows are the nodes of the expanded branches, in order. Tapping a
 * node asks the loader for its children and shows them below it one level deeper, or hides them
 * again when it was expanded.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.Forms
{
    public class TreeView : ListView
    {
        readonly ObservableCollection<TreeNode> _nodes = new ObservableCollection<TreeNode>();
        GetChildrenOfElementDelegateHandler _getChildren;

        public TreeView() : base(ListViewCachingStrategy.RetainElement)
        {
            HasUnevenRows = true;
            IsPullToRefreshEnabled = true;
            ItemsSource = _nodes;
            ItemTapped += TreeView_ItemTapped;
        }

        /// <summary>
        /// Shows the root elements, getChildren(null), and keeps getChildren for the nodes' children.
        /// </summary>
        public async Task Load(GetChildrenOfElementDelegateHandler getChildren)
        {
            _getChildren = getChildren;
            var roots = await getChildren(null);
            _nodes.Clear();
            foreach (var item in roots)
                _nodes.Add(new TreeNode { Item = item, Level = 0 });
            IsRefreshing = false;
        }

        async void TreeView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            SelectedItem = null;
            var node = e.Item as TreeNode;
            if (node == null || _getChildren == null)
                return;

            if (node.Expanded)
            {
                Collapse(node);
                return;
            }

            IEnumerable children = await _getChildren(node.Item);
            int index = _nodes.IndexOf(node);
            if (index < 0)
                return;
            foreach (var child in children)
                _nodes.Insert(++index, new TreeNode { Item = child, Level = node.Level + 1 });
            if (children.Cast<object>().Any())
                node.Expanded = true;
        }

        void Collapse(TreeNode node)
        {
            int index = _nodes.IndexOf(node) + 1;
            while (index < _nodes.Count && _nodes[index].Level > node.Level)
                _nodes.RemoveAt(index);
            node.Expanded = false;
        }
    }
}
