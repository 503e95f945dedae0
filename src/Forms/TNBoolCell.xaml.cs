/*
 * Two-segment yes/no control that keeps a Field and a segmented control in step. Assigning Field
 * selects the matching segment, and later changes to the Field move the selection. A change to
 * SelectedSegment writes the index back into Field.Value. Segment 0 carries OffTitle and segment 1
 * carries OnTitle, so Field.Value holds 0 for off and 1 for on. Segment taps are also passed on to
 * listeners through ValueChanged.
 */
using Plugin.Segmented.Event;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using ZalveTo.Recruitment.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalveTo.Recruitment.Forms
{
    public partial class TNBoolCell : ViewCell
    {
        public static readonly BindableProperty FieldProperty = BindableProperty.Create(nameof(Field), typeof(Field), typeof(TNBoolCell), null, BindingMode.TwoWay);
        public static readonly BindableProperty LabelProperty = BindableProperty.Create(nameof(Label), typeof(string), typeof(TNBoolCell), "", BindingMode.OneWay);
        public static readonly BindableProperty OnTitleProperty = BindableProperty.Create(nameof(OnTitle), typeof(string), typeof(TNBoolCell), "", BindingMode.OneWay);
        public static readonly BindableProperty OffTitleProperty = BindableProperty.Create(nameof(OffTitle), typeof(string), typeof(TNBoolCell), "", BindingMode.OneWay);
        

        /// <summary>
        /// Raised on each segment selection; the sender is the segmented control and the arguments
        /// are its SegmentSelectEventArgs, not the cell.
        /// </summary>
        public event EventHandler ValueChanged;

        public TNBoolCell()
        {
            InitializeComponent();
            SegBoolean.OnSegmentSelected += SegBoolean_OnSegmentSelected;
            SegBoolean.PropertyChanged += SegBoolean_PropertyChanged;
        }


        public Field Field
        {
            get { return (Field)GetValue(FieldProperty); }
            set { SetValue(FieldProperty, value); }
        }

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public string OnTitle
        {
            get { return (string)GetValue(OnTitleProperty); }
            set { SetValue(OnTitleProperty, value); }
        }

        public string OffTitle
        {
            get { return (string)GetValue(OffTitleProperty); }
            set { SetValue(OffTitleProperty, value); }
        }
       

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        // Handle when the Field property is about to change: the old Field stops driving the cell.
        protected override void OnPropertyChanging([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanging(propertyName);

            if (propertyName == "Field" && Field != null)
                Field.ValueChanged -= Field_ValueChanged;
        }

        // Handle when the Label and Field property are changed.
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Call the base method first.
            base.OnPropertyChanged(propertyName);

            // Handle the Label update into the View from the binding.
            if (propertyName == "Label")
            {
                // An empty Label is ignored; because both Label and Field set the title, whichever
                // of them changes last decides what is shown.
                if (!string.IsNullOrEmpty(Label))
                    LblTitle.Text = Label;
            }
            // Handle the Field property updates.
            else if (propertyName == "Field")
            {
                // Validate that the Field is not null.
                if (Field != null)
                {
                    // Subscribe to value change event in the Field class.
                    Field.ValueChanged += Field_ValueChanged;

                    // Update the field title text on the screen.
                    LblTitle.Text = Field.Title;

                    // Field.Value must be a boxed int such as 0 or 1, or the cast throws; a null
                    // value leaves the current selection as it is.
                    if (Field.Value != null)
                        SegBoolean.SelectedSegment = (int)Field.Value;
                }
            }
            //  Handle the On Title.
            else if(propertyName == "OnTitle")
            {
				// Titles are applied only when the segments already exist; Children[1] needs at
				// least two segments.
				if (!string.IsNullOrEmpty(OnTitle) && SegBoolean.Children.Any() && SegBoolean.Children.Count > 1)
					SegBoolean.Children[1].Text = OnTitle;
			}
			// Handle the Off Title.
			else if (propertyName == "OffTitle")
			{
				if (!string.IsNullOrEmpty(OffTitle) && SegBoolean.Children.Any() && SegBoolean.Children.Count > 0)
					SegBoolean.Children[0].Text = OffTitle;
			}
		}

        private void SegBoolean_OnSegmentSelected(object sender, SegmentSelectEventArgs e)
        {
            ValueChanged?.Invoke(sender, e);
        }

        private void SegBoolean_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Writing Field.Value here can raise Field.ValueChanged, whose handler sets
            // SelectedSegment back to the same index.
            if (e.PropertyName == "SelectedSegment")
                if (Field != null)
                    Field.Value = SegBoolean.SelectedSegment;
        }

        private void Field_ValueChanged(object sender, EventArgs e)
        {
            // A null value leaves the current selection untouched rather than failing the int
            // cast.
            if (Field.Value == null)
                return;

            SegBoolean.SelectedSegment = (int)Field.Value;
        }
    }
}
