// Stands in for Telerik's Xamarin.Forms primitives (Telerik.XamarinForms.Primitives): the formatter contract the
// chart's label formatters fulfil.
namespace Telerik.XamarinForms.Primitives
{
    /// <summary>Turns a value into the text shown for it.</summary>
    public interface IContentFormatter
    {
        string FormatValue(object value);
    }
}
