/*
 * IsBusy feeds IsEnabledCore, and its change callback makes the button recompute IsEnabled, so a
 * busy button reads as disabled even while IsEnabled itself is set true.
 */
namespace ZenvoLix.Controls
{
    /// <summary>
    /// A button that takes no taps while IsBusy is true.
    /// </summary>
    public class ButtonIsBusy : Button
    {
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(ButtonIsBusy), false,
            propertyChanged: (bindable, oldValue, newValue) => ((ButtonIsBusy)bindable).RefreshIsEnabledProperty());

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        protected override bool IsEnabledCore => base.IsEnabledCore && !IsBusy;
    }
}
