/*
 * One row of a TreeView: the element it shows, its depth, and whether its children are shown.
 */
using System.ComponentModel;

namespace ZalveTo.Recruitment.Forms
{
    public class TreeNode : INotifyPropertyChanged
    {
        bool _expanded;

        public event PropertyChangedEventHandler PropertyChanged;

        public object Item { get; set; }

        public int Level { get; set; }

        public bool Expanded
        {
            get => _expanded;
            set
            {
                _expanded = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Expanded)));
            }
        }
    }
}
