// Small working replacement of the Sharpnado tabs plug-in: maps the XAML namespace the pages use.
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://sharpnado.com", "Sharpnado.Tabs")]
