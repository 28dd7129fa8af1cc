using System.Threading.Tasks;

namespace AquaMasterCommon
{
    /// <summary>
    /// Lets the user pick a file of the given kind; the platform hands the picked file on when the
    /// pick ends.
    /// </summary>
    public interface IFilePicker
    {
        Task Pick(FilePickerType type);
    }
}
