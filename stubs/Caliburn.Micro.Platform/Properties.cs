// Stands in for Caliburn.Micro's WPF assembly attributes (the Caliburn.Micro package is not served):
// maps the XAML namespace the views use (xmlns:cal) to these types.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://www.caliburnproject.org", "Caliburn.Micro")]
