/*
 * Turns a peripheral serial into the name of its assigned place for one-way display;
 * PeripheralsListView hands it the model whenever its own model changes.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace MelsaBex.Models
{
    public class SerialToPlaceNameConverter : IValueConverter
    {
        public PlaceDataModel? PlaceDataModel { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (PlaceDataModel is not null && value is string serial)
            {
                var place = PlaceDataModel.PlaceFor(serial);
                // An unassigned serial shows "-", while a missing model or non-string value yields
                // null.
                return place?.Name ?? "-";
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
