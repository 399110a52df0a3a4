// Stand-in for Plugin.InputKit: a check box that toggles when tapped and reports the user's
// change (a value set by code or a binding is not reported).
using System;
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    public class CheckBox : StackLayout
    {
        public enum CheckType { Box, Check, Cross, Star, Material }

        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(CheckBox));

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// Type and Color are only held: this stub draws no box at all, unlike InputKit, which
        /// draws its box in that style and colour.
        /// </summary>
        public CheckType Type { get; set; }
        public Color Color { get; set; }

        public event EventHandler CheckChanged;

        public CheckBox()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) =>
            {
                IsChecked = !IsChecked;
                CheckChanged?.Invoke(this, EventArgs.Empty);
            };
            GestureRecognizers.Add(tap);
        }
    }
}
