/*
 * Gives a list of ValidationResult items its own type name.
 */
using System.Collections.Generic;
using Wapps.Core;

namespace ZalveTo.Recruitment.ViewModels
{
    public class ValidationResultCollection : List<ValidationResult>
    {
        public ValidationResultCollection() 
        { 
        }
    }
}
