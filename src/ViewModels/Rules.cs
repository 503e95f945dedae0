/*
 * Builds a field's validation as a fluent chain. Each builder method appends one IRule and returns
 * the same Rules instance, and Validate runs every rule in insertion order against Target,
 * collecting all errors rather than stopping at the first. The IRule implementations check length,
 * presence, email shape, character count, a regex, or a supplied delegate, and return null when
 * the value passes.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ZalveTo.Recruitment.ViewModels
{
    public class Rules
    {
        /// <summary>
        /// Validate hands this field to every rule, so it has to be assigned before validation; the
        /// rules read its Value and Title.
        /// </summary>
        public Field Target { get; set; }

        private List<IRule> _rules = new List<IRule>();

        public Rules Between(int min, int max)
        {
            var between = new BetweenRule(min, max);
            _rules.Add(between);
            return this;
        }
        public Rules Required()
        {
            var required = new RequiredRule();
            _rules.Add(required);
            return this;
        }

        public Rules IsEmail()
        {
            var isEmail = new IsEmailRule();
            _rules.Add(isEmail);
            return this;
        }
        public Rules MaxCharacters(int maxCharacters)
        {
            var maxCharactersRule = new MaxCharactersRule(maxCharacters);
            _rules.Add(maxCharactersRule);
            return this;
        }
        public Rules Regex(string regex)
        {
            var regexRule = new RegexRule(regex);
            _rules.Add(regexRule);
            return this;
        }

        public Rules Custom(ValidationDelegate validation)
        {
            var customRule = new CustomRule(validation);
            _rules.Add(customRule);
            return this;
        }

        public List<FieldErrorResult> Validate()
        {
            var errors = new List<FieldErrorResult>();
            foreach (var rule in _rules)
            {
                var error = rule.Validate(Target);
                if (error != null)
                {
                    errors.Add(error);
                }
            }
            return errors;
        }

        /// <summary>
        /// True only when no rule reports an error.
        /// </summary>
        public bool IsValid()
        {
            var errors = Validate();
            return errors.Count == 0;
        }

        public static Rules Create()
        {
            return new Rules();
        }
    }

    public class BetweenRule : IRule
    {
        public int Min { get; set; }
        public int Max { get; set; }

        public BetweenRule(int min, int max)
        {
            Min = min;
            Max = max;
        }

        /// <summary>
        /// Casts Value to string, so it is meant for string fields. A null or empty value counts as
        /// too short even when Min is 0. For example, Between(9, 9) rejects "12345678" as too short
        /// and "1234567890" as too long.
        /// </summary>
        public FieldErrorResult Validate(Field target)
        {
            if (string.IsNullOrEmpty((string)target.Value))
                return new FieldErrorResult(target.Title, "is too short");
            if (target.Value.ToString().Length < Min)
                return new FieldErrorResult(target.Title, "is too short");
            if (target.Value.ToString().Length > Max)
                return new FieldErrorResult(target.Title, "is too long");

            return null;
        }
    }

    public class RequiredRule : IRule
    {
        /// <summary>
        /// Strings must be non-empty, and any other value only has to be non-null, so an int field
        /// holding 0 passes.
        /// </summary>
        public FieldErrorResult Validate(Field target)
        {
            if (target.Value is string)
            {
                if (string.IsNullOrEmpty((string)target.Value))
                {
                    return new FieldErrorResult(target.Title, "is required");
                }
            }
            else
            {
                if (target.Value == null)
                {
                    return new FieldErrorResult(target.Title, "is required");
                }
            }
            return null;
        }
    }

    public class CustomRule : IRule
    {
        ValidationDelegate _validation;
        public CustomRule(ValidationDelegate validation)
        {
            _validation = validation;
        }

        /// <summary>
        /// The delegate must return null or a FieldErrorResult; any other ValidationResult type
        /// fails this cast.
        /// </summary>
        public FieldErrorResult Validate(Field target)
        {
            return (FieldErrorResult)_validation(target);
        }
    }
    
    public class IsEmailRule : IRule
    {
        /// <summary>
        /// Matching ignores case, and a null value counts as invalid instead of passing.
        /// </summary>
        public FieldErrorResult Validate(Field target)
        {
            Regex re = new Regex("^(?!\\.)(\"([^\"\\r\\\\]|\\\\[\"\\r\\\\])*\"|([-a-z0-9!#$%&'*+/=?^_`{|}~]|(?<!\\.)\\.)*)(?<!\\.)@[a-z0-9][\\w\\.-]*[a-z0-9]\\.[a-z][a-z\\.]*[a-z]$", RegexOptions.IgnoreCase);
            if (target.Value == null)
            {
                return new FieldErrorResult(target.Title, "is invalid");
            }
            else if (!re.Match((string)target.Value).Success)
            {
                return new FieldErrorResult(target.Title, "is invalid");
            }

            return null;
        }
    }


    public class MaxCharactersRule : IRule
    {
        public int MaxCharacters { get; set; }
        public MaxCharactersRule(int maxCharacters)
        {
            MaxCharacters = maxCharacters;
        }

        /// <summary>
        /// Null passes. Any other value is measured by its ToString length, so MaxCharacters 5
        /// rejects "abcdef" with "can only be 5 characters long".
        /// </summary>
        public FieldErrorResult Validate(Field target)
        {
            if (target.Value == null)
            {
                return null;
            }
            else if (target.Value.ToString().Length > MaxCharacters)
            {
                return new FieldErrorResult(target.Title, string.Format("can only be {0} characters long", MaxCharacters),-1);
            }
            return null;
        }
    }


    public class RegexRule : IRule
    {
        private string _regex;
        public RegexRule(string regex)
        {
            _regex = regex;
        }

        /// <summary>
        /// Null or empty passes, leaving absence to RequiredRule. Match succeeds if the pattern
        /// occurs anywhere in the text unless the pattern itself is anchored.
        /// </summary>
        public FieldErrorResult Validate(Field target)
        {

            Regex re = new Regex(_regex, RegexOptions.IgnoreCase);
            if (string.IsNullOrEmpty((string)target.Value))
            {
                return null;
            }
            else if (!re.Match((string)target.Value).Success)
            {
               return new FieldErrorResult(target.Title, "is invalid", -1);
            }

            return null;
        }
    }

}
