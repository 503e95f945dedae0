/*
 * Date picker whose SelectedDate may be null (nothing chosen yet). Choosing a date sets it; setting
 * it moves the picker's Date.
 */
using System;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.Forms
{
    public class TNDatePicker : DatePicker
    {
        public static readonly BindableProperty SelectedDateProperty = BindableProperty.Create(
            nameof(SelectedDate), typeof(DateTime?), typeof(TNDatePicker), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) =>
            {
                if (n is DateTime date)
                    ((TNDatePicker)b).Date = date;
            });

        public DateTime? SelectedDate
        {
            get => (DateTime?)GetValue(SelectedDateProperty);
            set => SetValue(SelectedDateProperty, value);
        }

        public TNDatePicker()
        {
            DateSelected += (s, e) => SelectedDate = e.NewDate;
        }
    }
}
