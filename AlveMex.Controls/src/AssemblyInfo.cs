using System.Windows.Markup;

// Maps the namespace of the page files to these controls, so the designer's type finder resolves
// the elements of a page when it loads it.
[assembly: XmlnsDefinition(AlveMex.Data.Namespaces.AlveMexXaml, "AlveMex.Controls")]
