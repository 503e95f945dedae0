/*
 * Data kinds a form field can hold: text or a whole number.
 */
using System;

namespace ZalveTo.Recruitment.Core.Domain
{
    public enum FormFieldType
    {
        String,
        Integer
    }
}
