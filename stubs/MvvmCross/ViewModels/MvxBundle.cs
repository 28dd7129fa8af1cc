// Stands in for MvvmCross 5 (MvvmCross.Core.ViewModels.MvxBundle, MvxRequestedBy): the values handed to a view
// model's Init. Written objects are kept as they are; Init takes either one of them whole or their properties by name.
using System.Collections.Generic;

namespace MvvmCross.Core.ViewModels
{
    public class MvxBundle
    {
        private readonly List<object> _objects = new List<object>();

        public IReadOnlyList<object> Objects => _objects;

        public void Write(object toStore)
        {
            if (toStore != null)
                _objects.Add(toStore);
        }
    }

    /// <summary>Who asked for a view model; the app passes only Unknown.</summary>
    public sealed class MvxRequestedBy
    {
        public static readonly MvxRequestedBy Unknown = new MvxRequestedBy();
    }
}
