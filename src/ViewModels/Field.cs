/*
 * Describes one form input. It holds a value, selectable options, min and max bounds and a set of
 * validation rules. Setting Value raises ValueChanged. Validate points the rules at this field,
 * keeps the first result they yield, stores it in ValidationResult and announces it through
 * Validated. Form sets Parent when the field is added to it. Field<T> puts a typed view over the
 * same stored object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.ViewModels
{
    public class Field : BindableObject
    {
        /// <summary>
        /// Value, Options, MinValue and MaxValue are bindable properties that bind two-way by
        /// default. Title, Placeholder, Rules and RequiredMark are plain auto-properties that raise
        /// no change notification.
        /// </summary>
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(
                                                                                        "Value",
                                                                                        typeof(object),
                                                                                        typeof(Field),
                                                                                        null,
                                                                                        BindingMode.TwoWay);
        public static readonly BindableProperty OptionsProperty = BindableProperty.Create(
                                                                                        "Options",
                                                                                        typeof(IEnumerable),
                                                                                        typeof(Field),
                                                                                        null,
                                                                                        BindingMode.TwoWay);
        public static readonly BindableProperty MinValueProperty
                                                                = BindableProperty.Create("MinValue", typeof(object), typeof(Field), null, BindingMode.TwoWay);
        public static readonly BindableProperty MaxValueProperty
                                                                = BindableProperty.Create("MaxValue", typeof(object), typeof(Field), null, BindingMode.TwoWay);

        /// <summary>
        /// Assigned by Form.Add and by the Form.Fields setter.
        /// </summary>
        public Form Parent
        {
            get;
            set;
        }

        public bool RequiredMark
        {
            get;
            set;
        }

        public virtual string Title
        {
            get;
            set;
        }

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set
            {
                SetValue(ValueProperty, value);
                // ValueChanged fires on every assignment through this property, even when the
                // value is the same. It passes the stored value as the sender and null as the
                // event args, so handlers must read the sender or the field, not the args. A
                // change made by calling SetValue on ValueProperty directly bypasses this setter
                // and raises nothing.
                if (ValueChanged != null)
                {
                    ValueChanged(GetValue(ValueProperty), null);
                }

            }
        }

        public IEnumerable Options
        {
            get { return (IEnumerable)GetValue(OptionsProperty); }
            set { SetValue(OptionsProperty, value); }
        }

        public object MinValue
        {
            get { return GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public object MaxValue
        {
            get { return GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public virtual string Placeholder
        {
            get;
            set;
        }

        public virtual Rules Rules
        {
            get;
            set;
        }
        public event EventHandler<ValidationResult> Validated;

        public event EventHandler<EventArgs> ValueChanged;

        public ValidationResult ValidationResult
        {
            get;
            set;
        }

        public virtual ValidationResult Validate()
        {
            if (Rules == null)
            {
                // With no rules, the previous ValidationResult is left in place and Validated is
                // not raised.
                return null;
            }
            // Rules.Validate takes no argument, so the target field is set on the rules before
            // they run.
            Rules.Target = this;
            // Only the first result is kept. If the rules yield none, FirstOrDefault gives null,
            // which Form treats as "no result".
            var errorValidation = Rules.Validate().FirstOrDefault();
            ValidationResult = errorValidation;
            // Validated is raised even when the result is null, so listeners can clear a previous
            // error.
            Validated?.Invoke(this, errorValidation);
            return errorValidation;
        }

        public virtual bool IsValid()
        {
            var result = Validate();
            // Valid means no result or a SuccessResult; any other result type is invalid. Calling
            // this also runs Validate, with all its side effects.
            if(result==null|| result is SuccessResult){
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Adds typed access over the object stored in ValueProperty. Code holding a plain Field
    /// reference still sees the untyped Value.
    /// </summary>
    public class Field<T> : Field
    {
        public new T Value
        {
            get
            {
                // An unset value returns default(T); for example, a Field<int> with nothing stored
                // returns 0. A stored object of another type throws InvalidCastException on the
                // cast.
                return base.Value == null ? default(T) : (T)base.Value;
            }
            set
            {
                // Goes through the base setter, so ValueChanged still fires.
                base.Value = value;
            }
        }
    }
}
