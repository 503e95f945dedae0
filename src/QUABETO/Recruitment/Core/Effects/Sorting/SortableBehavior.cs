/*
 * Lets the user reorder a ListView whose ItemsSource is an IOrderable list: while the list's
 * IsSortable is on, a tapped row is picked up and the next tapped row is where it is dropped.
 */
using System.Collections;
using QUABETO.Recruitment.Core.Helpers;
using Xamarin.Forms;

namespace QUABETO.Recruitment.Core.Effects.Sorting
{
    public static class SortableBehavior
    {
        public static readonly BindableProperty IsSortableProperty = BindableProperty.CreateAttached(
            "IsSortable", typeof(bool), typeof(SortableBehavior), false,
            propertyChanged: (b, o, n) => b.ClearValue(PickedProperty));

        static readonly BindableProperty PickedProperty = BindableProperty.CreateAttached(
            "Picked", typeof(object), typeof(SortableBehavior), null);

        public static bool GetIsSortable(BindableObject view) => (bool)view.GetValue(IsSortableProperty);

        public static void SetIsSortable(BindableObject view, bool value) => view.SetValue(IsSortableProperty, value);

        public static void AttachSortableEffect(ListView listView)
        {
            listView.ItemTapped += ListView_ItemTapped;
        }

        static void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var listView = (ListView)sender;
            var items = listView.ItemsSource as IList;
            if (!GetIsSortable(listView) || !(items is IOrderable orderable))
                return;

            var picked = listView.GetValue(PickedProperty);
            if (picked == null)
            {
                listView.SetValue(PickedProperty, e.Item);
                return;
            }
            listView.ClearValue(PickedProperty);
            listView.SelectedItem = null;
            orderable.ChangeOrdinal(items.IndexOf(picked), items.IndexOf(e.Item));
        }
    }
}
