/*
 * A WPF validation rule that accepts empty text, or text without commas that parses as a double
 * under the invariant culture.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ValneMex
{
    public class DoubleValidation : ValidationRule
    {
        public int Errors { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value.Equals(string.Empty))
                return new ValidationResult(true, null);

            // Commas are refused first because NumberStyles.Any would otherwise read "1,5" as the
            // grouped number 15 and accept it.
            if (value.ToString().Contains(','))
                return new ValidationResult(false, "Vul een getal met een decimale punt in.");
            
            if (!double.TryParse(value.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out double Resultaat))
                return new ValidationResult(false, "Vul een getal in.");

            return new ValidationResult(true, null);
        }
    }
}
