// Stand-in for the date picker of the Bit.CSharpClient.Controls package, which no registry serves
// here: a view that holds the chosen day and the calendar it is shown in. No renderer draws it;
// the phone host sets its date and prints it in CalendarSystem.
using System;
using NodaTime;
using Xamarin.Forms;

namespace Bit.CSharpClient.Controls
{
    public class BitDatePicker : View
    {
        public static readonly BindableProperty SelectedDateProperty = BindableProperty.Create(nameof(SelectedDate), typeof(DateTime?), typeof(BitDatePicker));

        public DateTime? SelectedDate
        {
            get => (DateTime?)GetValue(SelectedDateProperty);
            set => SetValue(SelectedDateProperty, value);
        }

        public string Text { get; set; }

        public string DateDisplayFormat { get; set; }

        public CalendarSystem CalendarSystem { get; set; } = CalendarSystem.Gregorian;

        public string Culture { get; set; }
    }
}
