/*
 * List cell that holds a stack of buttons which can be shown or hidden. Setting NavigationItemList
 * adds one button per item to ItemsList, and IsExpanded sets that stack's visibility, so the two
 * properties work together only through ItemsList.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using ZalveTo.Recruitment.ViewModels;

namespace ZalveTo.Recruitment.Forms
{
    public partial class CollapsingCell : ViewCell
    {
        public static BindableProperty NavigationItemListProperty = BindableProperty.Create(nameof(NavigationItemList), typeof(List<NavigationItem>), typeof(CollapsingCell), null, BindingMode.OneWay, propertyChanged: (Bindable, OldValue, NewValue) =>
        {
            var control = (CollapsingCell)Bindable;
            if (NewValue != null)
            {
                foreach (NavigationItem navItem in (List<NavigationItem>)NewValue)
                {
                    // Each button is 60 units high and fills the width; it shows the item's Title
                    // and runs its TapCommand with its CommandParameter. A null list adds nothing.
                    control.ItemsList.Children.Add(new CustomButton { HeightRequest = 60, HorizontalOptions = LayoutOptions.FillAndExpand, Text = navItem.Title, Command = navItem.TapCommand, CommandParameter = navItem.CommandParameter });
                }
            }
        });

        public List<NavigationItem> NavigationItemList
        {
            get { return (List<NavigationItem>)GetValue(NavigationItemListProperty); }
            set { SetValue(NavigationItemListProperty, value); }
        }

        /// <summary>
        /// Defaults to true, but the change callback does not run for the default value, so the
        /// stack keeps its own visibility until a value is bound.
        /// </summary>
        public static BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(CollapsingCell), true, BindingMode.OneWay, propertyChanged: (Bindable, OldValue, NewValue) =>
        {
            var control = (CollapsingCell)Bindable;
            if (control.ItemsList.Children != null)
            {
                control.ItemsList.IsVisible = (bool)NewValue;
            }
        });

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        public CollapsingCell()
        {
            ItemsList = new StackLayout();
            InitializeComponent();
        }
    }
}
