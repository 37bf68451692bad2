// Stand-in for the dotMorten.Xamarin.Forms.AutoSuggestBox package, which no registry serves here:
// a text box that offers suggestions. No renderer draws it; the phone host types into it and
// prints its text and suggestions.
using System;
using System.Collections;
using Xamarin.Forms;

namespace dotMorten.Xamarin.Forms
{
    public class AutoSuggestBoxTextChangedEventArgs : EventArgs
    {
    }

    public class AutoSuggestBox : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(AutoSuggestBox), "",
            propertyChanged: (b, o, n) => ((AutoSuggestBox)b).TextChanged?.Invoke(b, new AutoSuggestBoxTextChangedEventArgs()));

        public static readonly BindableProperty PlaceholderTextProperty = BindableProperty.Create(nameof(PlaceholderText), typeof(string), typeof(AutoSuggestBox), "");

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(AutoSuggestBox));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string PlaceholderText
        {
            get => (string)GetValue(PlaceholderTextProperty);
            set => SetValue(PlaceholderTextProperty, value);
        }

        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public event EventHandler<AutoSuggestBoxTextChangedEventArgs> TextChanged;
    }
}
