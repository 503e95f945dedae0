/*
 * Shows a title above a segmented answer control and keeps the bound Field's value equal to the
 * index of the selected segment. Event handlers are attached in OnAppearing and removed in
 * OnDisappearing, so selection changes are only tracked while the cell is on screen. _selectedText
 * holds the text of the last seen segment, so the segment-selected handler raises ValueChanged
 * only when the visible answer really changes.
 */
using Plugin.Segmented.Control;
using Plugin.Segmented.Enumeration;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZalveTo.Recruitment.ViewModels;
using Plugin.Segmented.Event;

namespace ZalveTo.Recruitment.Forms
{
	public partial class TNSegmentedCell : ViewCell
	{
        /// <summary>
        /// Text of the last selected segment. It stays null until OnAppearing or the first
        /// selection records one.
        /// </summary>
        private string _selectedText;
        public List<SegmentedControlOption> Options
        {
            get => (List<SegmentedControlOption>)SegAnswers.Children;
            set => SegAnswers.Children = value;
        }

        /// <summary>
        /// Holds the answer as a zero-based segment index, not the segment text, and binds two-way
        /// by default.
        /// </summary>
        public Field Field
        {
            get => (Field)GetValue(FieldProperty);
            set => SetValue(FieldProperty, value);
        }

        public static readonly BindableProperty FieldProperty =
            BindableProperty.Create(
            propertyName: nameof(Field),
            returnType: typeof(Field),
            declaringType: typeof(TNSegmentedCell),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay);

        public string Label
        {
            set => LblTitle.Text = value;
        }

        public bool ContentVisible
        {
            set => ContainerCell.IsVisible = value;
        }

        public event EventHandler ValueChanged;

        public TNSegmentedCell ()
		{
			InitializeComponent ();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Points the child views at this cell so their bindings resolve against its
            // properties.
            if (LblTitle.BindingContext != this)
                LblTitle.BindingContext = this;
            if (SegAnswers.BindingContext != this)
                SegAnswers.BindingContext = this;


            // Needs at least one option and a valid SelectedSegment, or the index lookup throws.
            _selectedText = SegAnswers.Children[SegAnswers.SelectedSegment].Text;
            // The handlers are added again on every appearance, and OnDisappearing removes them so
            // they never stack up.
            SegAnswers.OnSegmentSelected += SegAnswers_OnSegmentSelected;
            SegAnswers.PropertyChanged += SegAnswers_PropertyChanged;
        }

        private void SegAnswers_OnSegmentSelected(object sender, SegmentSelectEventArgs e)
        {
            string val = SegAnswers.Children[SegAnswers.SelectedSegment].Text;
            // Example: with "Yes" recorded, tapping "No" raises ValueChanged and records "No".
            // Tapping "No" again returns early.
            if (_selectedText == null)
            {
                _selectedText = val;
            }
            else
            {
                if (_selectedText == val)
                    return;

                ValueChanged?.Invoke(sender, e);
                _selectedText = val;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            SegAnswers.OnSegmentSelected -= SegAnswers_OnSegmentSelected;
            SegAnswers.PropertyChanged -= SegAnswers_PropertyChanged;
        }

        private void SegAnswers_ValueChanged(object sender, EventArgs e)
        {
            string val = SegAnswers.Children[SegAnswers.SelectedSegment].Text;
            if (_selectedText == null)
            {
                _selectedText = val;
            }
            else
            {
                if (_selectedText == val)
                    return;

                ValueChanged?.Invoke(sender, e);
                _selectedText = val;
            }            
        }

        private void SegAnswers_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SegAnswers.SelectedSegment))
            {
                // Every SelectedSegment change, including one made in code, updates Field before
                // the segment-selected handler tells listeners.
                Field.Value = SegAnswers.SelectedSegment;
            }
        }

        /// <summary>
        /// Field must be set. Field is zeroed first. If the selection then moves, the property
        /// handler writes 0 again and the segment-selected handler raises ValueChanged, as long as
        /// the cell is shown.
        /// </summary>
        public void Reset()
        {
            Field.Value = 0;
            SegAnswers.SelectedSegment = 0;
        }
    }
}
