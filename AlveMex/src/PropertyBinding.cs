/*
 * Applies a binding expression to one named property of one named element on the host's page. The
 * property node turns the binding into a value and then stores it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

internal sealed class PropertyBinding : ItemHandler
{
	readonly string _targetElement;
	readonly string _name;
	readonly BindingExpression _binding;

	public PropertyBinding(string targetElement, string name, BindingExpression binding)
	{
		_targetElement = targetElement;
		_name = name;
		_binding = binding;
	}

	public string ElementName()
	{
		return _targetElement;
	}

	public string PropertyName()
	{
		return _name;
	}

	public BindingExpression Binding()
	{
		return _binding;
	}

	protected override Task ApplyAsync(ElementHost host, CancellationToken cancellationToken)
	{
		// A missing property name throws below. The work runs synchronously, and a completed task
		// is returned.
		if (host.GetPage().Elements()[_targetElement].Properties().TryGetValue(_name, out var node))
		{
			var newValue = node.ParseValue(Binding());
			node.SetValue(newValue);
		}
		else
		{
			throw new Exception($"Property '{_name}' not found");
		}
		return Task.FromResult(0);
	}
}
