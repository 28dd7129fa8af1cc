// Stands in for MvvmCross 5 (MvvmCross.Platform.Platform.IMvxTrace). AquaMasterApplication.cs imports this
// namespace; nothing calls a member of it, so the interface holds none.
namespace MvvmCross.Platform.Platform
{
    public interface IMvxTrace
    {
    }
}
