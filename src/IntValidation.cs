/*
 * A WPF validation rule that accepts empty text, or text that reads back unchanged as an int.
 */
using MahApps.Metro.Controls;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace ValneMex
{
    public class IntValidation : ValidationRule
    {
        public int Errors { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value.Equals(string.Empty))
                return new ValidationResult(true, null);

            // A failed parse leaves 0, so the round-trip decides. "7" and "0" pass. "07", "+7",
            // "7.0" and an overflowing "99999999999" fail.
            int.TryParse(value.ToString(), out int Resultaat);

            if (Resultaat.ToString().Equals(value.ToString()))
                return new ValidationResult(true, null);

            return new ValidationResult(false, "Vul een geheel getal in.");
        }
    }
}
