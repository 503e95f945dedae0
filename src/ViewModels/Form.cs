/*
 * Groups fields so they can be validated and reset together. Each field added gets this form as
 * its Parent. Validate collects each field's non-null result and marks the form as validated. A
 * disabled form yields no results and always counts as valid.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalveTo.Recruitment.ViewModels
{
    public class Form
    {
        List<Field> _fields = new List<Field>();

        public List<Field> Fields
        {
            get { return _fields; }
            set
            {
                // The new list replaces the old one whole, and every field in it is re-parented to
                // this form.
                _fields = value;
                foreach (var @field in _fields)
                {
                    @field.Parent = this;
                }
            }
        }

        public bool WasValidated
        {
            get;
            private set;
        }

        public bool Enabled
        {
            get;
            set;
        } = true;

        public Form()
        {
            WasValidated = false;
        }

        public void Reset()
        {
            WasValidated = false;
            // Each field is cleared through its Value setter, so each field's ValueChanged
            // handlers run.
            foreach (var field in Fields)
            {
                field.Value = null;
            }
        }

        public void Add(Field field)
        {
            field.Parent = this;
            Fields.Add(field);
        }

        public virtual List<ValidationResult> Validate()
        {
            var validations = new List<ValidationResult>();
            // A disabled form returns an empty list and leaves WasValidated untouched.
            if (!Enabled)
            {
                return validations;
            }

            WasValidated = true;
            foreach (var field in Fields)
            {
                var validation = field.Validate();
                // Fields with no rules return null and are left out.
                if (validation != null)
                {
                    validations.Add(validation);
                }
            }
            return validations;
        }

        public virtual bool IsValid()
        {
            if (!Enabled)
            {
                return true;
            }

            var validations = Validate();
            if (validations.Count == 0)
            {
                return true;
            }
            // Valid only when every collected result is a SuccessResult. For example, three
            // results with one error give 2 ≠ 3, so the form is invalid.
            if (validations.Count == validations.Where(p => p is SuccessResult).Count())
            {
                return true;
            }
            return false;
        }


    }
}
