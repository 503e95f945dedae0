/*
 * Renders one node of a tree list. On each binding change it indents the row by depth, shades it
 * by level parity, and subscribes to the node's property changes. RefreshChevron is the shared
 * step, run at bind time and again whenever Expanded changes, so the chevron tracks expansion.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZalveTo.Recruitment.Core;

namespace ZalveTo.Recruitment.Forms
{
    public partial class ProductMenuCell : TreeViewCell
    {
        TreeNode _node;

        public ProductMenuCell()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (Node == null)
                return;

            // The indent grows 25 per level; for example, level 2 gives a left padding of 50.
            Container.Padding = new Thickness(Node.Level * 25, 0, 0, 0);
            // Unsubscribing from the node bound before stops a recycled cell from staying on an old
            // node or attaching the same handler twice to a node it binds again.
            if (_node != null)
                _node.PropertyChanged -= Node_PropertyChanged;
            _node = Node;
            Node.PropertyChanged += Node_PropertyChanged;
            RefreshChevron();
            LblTitle.HeightRequest = Node.Level == 0 ? 55 : 45;
            // Even levels are white and odd levels are shaded, so adjacent depths alternate.
            Container.BackgroundColor = Node.Level % 2 == 0 ? Color.White : Styles.Cell2BackgroundColor;
            BottomSeparator.BackgroundColor = Node.Level % 2 == 0 ? Styles.Cell2BackgroundColor : Styles.BackgroundColor;
        }

        void RefreshChevron()
        {
            if (Node == null || Node.Item == null)
                return;

            // Product items get a fixed right chevron; other nodes get a down chevron that is
            // turned 180 degrees while expanded.
            if ((Node.Item as Product) != null)
            {
                Chevron.Source = ImageSource.FromFile("chevronright.png");
                Chevron.Rotation = 0;
            }
            else
            {
                Chevron.Source = ImageSource.FromFile("chevrondown.png");
                if (Node.Expanded)
                {
                    Chevron.Rotation = 180;
                }
                else
                {
                    Chevron.Rotation = 0;
                }
            }
        }

        void Node_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Expanded")
            {
                RefreshChevron();
            }
        }
    }
}
