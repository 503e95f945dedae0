// Stands in for Plugin.Segmented's segmented control: a row of text segments with one selected, raising OnSegmentSelected when the selection changes.
using System;
using System.Collections.Generic;
using Plugin.Segmented.Event;
using Xamarin.Forms;

namespace Plugin.Segmented.Control
{
    [ContentProperty(nameof(Children))]
    public class SegmentedControl : View
    {
        public static readonly BindableProperty SelectedSegmentProperty = BindableProperty.Create(
            nameof(SelectedSegment), typeof(int), typeof(SegmentedControl), 0, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SegmentedControl)b).OnSegmentSelected?.Invoke(b, new SegmentSelectEventArgs()));

        public static readonly BindableProperty ChildrenProperty = BindableProperty.Create(
            nameof(Children), typeof(IList<SegmentedControlOption>), typeof(SegmentedControl),
            defaultValueCreator: b => new List<SegmentedControlOption>(),
            propertyChanged: (b, o, n) => ((SegmentedControl)b).OnBindingContextChanged());

        public event EventHandler<SegmentSelectEventArgs> OnSegmentSelected;

        public int SelectedSegment
        {
            get => (int)GetValue(SelectedSegmentProperty);
            set => SetValue(SelectedSegmentProperty, value);
        }

        public IList<SegmentedControlOption> Children
        {
            get => (IList<SegmentedControlOption>)GetValue(ChildrenProperty);
            set => SetValue(ChildrenProperty, value);
        }

        // The options are not in the visual tree, so they get the control's binding context here.
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (Children != null)
                foreach (var option in Children)
                    SetInheritedBindingContext(option, BindingContext);
        }
    }

    public class SegmentedControlOption : Element
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            nameof(Text), typeof(string), typeof(SegmentedControlOption), string.Empty);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
    }
}

namespace Plugin.Segmented.Event
{
    public class SegmentSelectEventArgs : EventArgs
    {
    }
}

namespace Plugin.Segmented.Enumeration
{
    // src imports this namespace without using any of its types.
    internal static class NamespaceMarker { }
}
