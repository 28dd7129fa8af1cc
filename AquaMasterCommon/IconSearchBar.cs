using Xamarin.Forms;

namespace AquaMasterCommon
{
    /// <summary>
    /// The search bar of the devices list; the platform renderer draws it with a search icon.
    /// </summary>
    public class IconSearchBar : SearchBar
    {
    }
}
