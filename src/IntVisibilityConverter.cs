/*
 * Shows an element for an integer of zero or more and collapses it for a negative one. It is
 * one-way.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Animation;   //DoubleAnimation
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections.ObjectModel;   //new ObservableCollection
using System.ComponentModel;            //INotifyPropertyChanged
using System.Windows;                   //MessageBox
using System.Collections.Concurrent;
using System.Globalization;
using Microsoft.Win32;
using System.Windows.Ink;
using System.Timers;

namespace ValneMex
{
    public class IntVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int _intValue;
            // Commas become dots before parsing with the invariant culture and NumberStyles.Any,
            // so "-1,0" reads as -1 and collapses. Text that fails to parse leaves 0, which shows
            // the element.
            int.TryParse(value.ToString().Replace(',', '.'), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out _intValue);

            Visibility _visibility = Visibility.Collapsed;
            if (_intValue >= 0)
            {
                _visibility = Visibility.Visible;
            }
            return _visibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
