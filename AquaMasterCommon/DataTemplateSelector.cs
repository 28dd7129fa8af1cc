using Xamarin.Forms;

namespace AquaMasterCommon
{
    /// <summary>
    /// Chooses the template of one item of a RepeaterView. Xamarin.Forms' own selector cannot be
    /// used here, since its SelectTemplate cannot be overridden.
    /// </summary>
    public abstract class DataTemplateSelector
    {
        public abstract DataTemplate SelectTemplate(object item, BindableObject container);
    }
}
