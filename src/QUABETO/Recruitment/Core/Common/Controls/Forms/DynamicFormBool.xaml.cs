/*
 * Binds a two-segment selector to a form field's value in both directions and relays each
 * selection to the host. Setting Field subscribes to its ValueChanged event, shows its title and
 * selects the segment whose index equals its value. Picking a segment writes that index back into
 * Field.Value. Segment 0 carries OffTitle and segment 1 carries OnTitle, so the stored value is
 * the index as an int.
 */
using System;
using System.Linq;
using Plugin.Segmented.Event;
using ZalveTo.Recruitment.ViewModels;
using Xamarin.Forms;

namespace QUABETO.Recruitment.Core.Common.Controls.Forms
{
    public partial class DynamicFormBool : ContentView
    {
        public DynamicFormBool()
        {
            InitializeComponent();
            SegBoolean.OnSegmentSelected += SegBoolean_OnSegmentSelected;
            SegBoolean.PropertyChanged += SegBoolean_PropertyChanged;
        }
        

        #region BINDING PROPERTY

        public event EventHandler ValueChanged;
        public static readonly BindableProperty FieldProperty = BindableProperty.Create(nameof(Field), typeof(Field), typeof(DynamicFormBool), default, BindingMode.TwoWay);

        public static readonly BindableProperty OnTitleProperty = BindableProperty.Create(nameof(OnTitle), typeof(string), typeof(DynamicFormBool), "", BindingMode.OneWay);
        public static readonly BindableProperty OffTitleProperty = BindableProperty.Create(nameof(OffTitle), typeof(string), typeof(DynamicFormBool), "", BindingMode.OneWay);

        public Field Field
        {
            get => (Field)GetValue(FieldProperty);
            set => SetValue(FieldProperty, value);
        }
        public string OnTitle
        {
            get => (string)GetValue(OnTitleProperty);
            set => SetValue(OnTitleProperty, value);
        }
        public string OffTitle
        {
            get => (string)GetValue(OffTitleProperty);
            set => SetValue(OffTitleProperty, value);
        }
        #endregion
        
        protected override void OnPropertyChanging(string propertyName = null)
        {
            base.OnPropertyChanging(propertyName);
            // The field being replaced stops driving the selector.
            if (propertyName == nameof(Field) && Field != null)
                Field.ValueChanged -= Field_ValueChanged;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            switch (propertyName)
            {
                case nameof(Field):
                    if (Field == null) return;
                    // Removing the handler before adding it keeps a single subscription when the
                    // same Field object is assigned again.
                    Field.ValueChanged -= Field_ValueChanged;
                    Field.ValueChanged += Field_ValueChanged;
                    LblTitle.Text = Field.Title;
                    if (Field.Value != null)
                    {
                        // A null value leaves the current selection as it is; the value is unboxed
                        // to int, so it must hold the segment index.
                        SegBoolean.SelectedSegment = (int)Field.Value;
                    }
                    break;

                case nameof(OnTitle):
                    // Index 1 is the "on" segment, so at least two children must exist; an empty
                    // title keeps the label set in XAML.
                    if(!string.IsNullOrEmpty(OnTitle) && SegBoolean.Children.Any() && SegBoolean.Children.Count >1 )
                    {
                        SegBoolean.Children[1].Text = OnTitle;
                    }
                    break;

                case nameof(OffTitle):
                    if(!string.IsNullOrEmpty(OffTitle) && SegBoolean.Children.Any() && SegBoolean.Children.Count >0)
                    {
                        SegBoolean.Children[0].Text = OffTitle;
                    }
                    break;
            }
        }

        private void SegBoolean_OnSegmentSelected(object sender, SegmentSelectEventArgs e)
        {
            // The sender passed on is the segmented control, not this view.
            ValueChanged?.Invoke(sender, e);
        }

        private void SegBoolean_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Matched by property name string; picking the on segment stores 1 in the field.
            if (e.PropertyName == "SelectedSegment" && Field != null)
            {
                Field.Value = SegBoolean.SelectedSegment;
            }
        }

        private void Field_ValueChanged(object sender, EventArgs e)
        {
            // Copies changes made to the field elsewhere onto the selector; a null value keeps the
            // current choice.
            if (Field.Value == null) return;
            SegBoolean.SelectedSegment = (int)Field.Value;
        }
    }
}
