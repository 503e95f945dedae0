/*
 * An observable list whose items can be moved to another position; a move raises OrderChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace QUABETO.Recruitment.Core.Helpers
{
    public class ObservableListCollection<T> : ObservableCollection<T>, IOrderable
    {
        public event EventHandler OrderChanged;

        public ObservableListCollection()
        {
        }

        public ObservableListCollection(IEnumerable<T> items) : base(items)
        {
        }

        public void ChangeOrdinal(int oldIndex, int newIndex)
        {
            if (oldIndex == newIndex)
                return;
            Move(oldIndex, newIndex);
            OrderChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
