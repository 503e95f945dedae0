/*
 * A reorderable group of items under one key, for grouped lists.
 */
using System.Collections.Generic;

namespace QUABETO.Recruitment.Core.Helpers
{
    public class ObservableListGroupCollection<TKey, T> : ObservableListCollection<T>
    {
        public ObservableListGroupCollection(TKey key, IEnumerable<T> items) : base(items)
        {
            Key = key;
        }

        public TKey Key { get; }
    }
}
