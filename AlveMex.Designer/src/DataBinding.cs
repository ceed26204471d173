/*
 * Provides a generic dependency object whose single Value property can be bound to a path on a
 * source object, and a designer initializer that gives new AlveMex radio buttons default triggers.
 * The initializer registers each new component with the designer host, fills its collections, then
 * adds it to the radio button's Triggers collection.
 */
using ICSharpCode.WpfDesign.Extensions;
using System;
using System.Windows;
using ICSharpCode.WpfDesign;
using System.Windows.Data;


internal sealed class BindableValue<T>: DependencyObject
{
    /// <summary>
    /// Registered once for each closed generic type T.
    /// </summary>
    static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(T), typeof(BindableValue<T>));

    public static DependencyProperty GetValueProperty()
    {
        return ValueProperty;
    }

    public T Value { get { return (T)GetValue(GetValueProperty()); } set { SetValue(GetValueProperty(),value); } }

    public void SetBinding(Binding binding)
    {
        BindingOperations.SetBinding(this, GetValueProperty(), binding);
    }
    public void BindToPath(object source, string path)
    {
        // The path is resolved against the given source rather than a DataContext, and this
        // replaces any existing binding on Value.
        SetBinding(new Binding(path) { Source = source });
    }
}

[ExtensionFor(typeof(AlveMex.Controls.RadioButton))]
public sealed class RadioButtonInitializer : DefaultInitializer
{
    /// <summary>
    /// Adds two triggers in order: an event trigger for Checked holding one data action, then a
    /// data trigger holding one setter.
    /// </summary>
    public override void InitializeDefaults(DesignItem widget)
    {

        var triggerColl = widget.Properties["Triggers"];

        {
            // Each component is registered with the designer host before it is added to a
            // collection.
            var trigger = DesignerHost.RegisterComponent(Activator.CreateInstance(typeof(AlveMex.Controls.EventTrigger)));

            var actionsColl = trigger.Properties["Actions"];
            {
                var action = DesignerHost.RegisterComponent(Activator.CreateInstance(typeof(AlveMex.Controls.DataAction)));
                trigger.Properties["RoutedEvent"].SetValue("Checked");

                actionsColl.CollectionElements.Add(action);
            }

            triggerColl.CollectionElements.Add(trigger);

        }

        {
            var trigger = DesignerHost.RegisterComponent(Activator.CreateInstance(typeof(AlveMex.Controls.DataTrigger)));

            var settersColl = trigger.Properties["Setters"];
            {
                var setter = DesignerHost.RegisterComponent(Activator.CreateInstance(typeof(AlveMex.Controls.Setter)));
                setter.Properties["TargetName"].SetValue("border");
                setter.Properties["Value"].SetValue("Background");
                settersColl.CollectionElements.Add(setter);
            }

            triggerColl.CollectionElements.Add(trigger);


        }

    }
}
