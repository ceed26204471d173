/*
 * Describes one app-bar command as a dependency object with string Text, Icon and IconImageSource
 * values plus its own trigger collection; it holds data only and draws nothing itself.
 */
namespace AlveMex.Controls;

using AlveMex.Controls.WPF;
using System.Windows;
using System.Windows.Data;

public class AppBarButton : DependencyObject
{
    public static readonly DependencyProperty IconImageSourceProperty = DependencyProperty.Register(nameof(IconImageSource), typeof(string), typeof(AppBarButton));

    public static readonly DependencyProperty IconProperty = DependencyProperty.Register(nameof(Icon), typeof(string), typeof(AppBarButton));

    public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(AppBarButton));

    /// <summary>
    /// Each button starts with its own empty collection, so triggers added to one button never
    /// appear on another.
    /// </summary>
    public TriggersCollection Triggers { get; set; } = new TriggersCollection();

    public AppBarButton()
    {
        // Makes IconImageSource follow Icon on this same instance: setting Icon to "home" also
        // makes IconImageSource read "home". A later direct set of IconImageSource replaces this
        // binding.
        BindingOperations.SetBinding(this, AppBarButton.IconImageSourceProperty, new Binding(nameof(Icon))
        {
            Source = this,
        });
    }

    public string IconImageSource
    {
        get => (string)this.GetValue(AppBarButton.IconImageSourceProperty);
        set => this.SetValue(AppBarButton.IconImageSourceProperty, value);
    }

    public string Icon
    {
        get => (string)this.GetValue(AppBarButton.IconProperty);
        set => this.SetValue(AppBarButton.IconProperty, value);
    }

    public string Text
    {
        get => (string)this.GetValue(AppBarButton.TextProperty);
        set => this.SetValue(AppBarButton.TextProperty, value);
    }
}
