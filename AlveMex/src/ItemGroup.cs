/*
 * Builds a display string by filling a composite format template with values from one variable per
 * item. Format(BehaviorBase) looks up each item's variable, resolving the name against the
 * behavior when one is given, and passes them in item order to Format(VariableBase[]), where
 * variable i fills argument {i}. An empty template yields null, and a template that string.Format
 * rejects yields "Invalid Format".
 */
using System.Collections.Generic;

internal sealed class ItemGroup
{
    private readonly string template;
    private readonly List<PropertyTrigger> items;
    public ItemGroup(List<PropertyTrigger> a, string b)
    {
        this.items = a;
        template = b;
    }
    internal string GetTemplate()
    {
        return template;
    }
    internal List<PropertyTrigger> GetItems() { return this.items; }
    public string Format(BehaviorBase behavior)
    {
        int count = GetItems()?.Count ?? 0;
        VariableBase[] variables = new VariableBase[count];
        for (int i = 0; i < count; i++)
        {
            PropertyTrigger item = GetItems()[i];
            string name = behavior != null ? FormatContextResolver.a(behavior, item.a()) : item.a();
            variables[i] = AlveMex.App.App.a().gdi(name);
        }
        return this.Format(variables);
    }
    public string Format(VariableBase[] variables)
    {
        string result = null;
        string format = this.GetTemplate();
        if (!string.IsNullOrEmpty(format))
        {
            // The variables array needs at least one entry per item, or indexing throws.
            object[] values = new object[GetItems().Count];
            for (int i = 0; i < values.Length; i++)
            {
                VariableBase variable = variables[i];
                if (variable != null)
                {
                    // For i = 0 this searches for "{0:", so a placeholder with a format specifier
                    // such as "{0:N2}" takes wecAoNa(false), while a plain "{0}" takes b().
                    string placeholder = string.Format("{{{0}:", i);
                    if (format.IndexOf(placeholder) != -1)
                    {
                        values[i] = variable.wecAoNa(false);
                    }
                    else
                    {
                        values[i] = variable.b();
                    }
                }
                else
                {
                    values[i] = null;
                }
            }
            try
            {
                result = string.Format(format, values);
            }
            catch
            {
                result = "Invalid Format";
            }
        }
        return result;
    }
}
