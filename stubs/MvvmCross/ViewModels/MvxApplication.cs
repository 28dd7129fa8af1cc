// Stands in for MvvmCross 5 (MvvmCross.Core.ViewModels.MvxApplication, IMvxAppStart): the app object whose
// Initialize registers the start; the start of the program then calls AppStart.Start().
namespace MvvmCross.Core.ViewModels
{
    public interface IMvxAppStart
    {
        void Start(object hint = null);
    }

    public abstract class MvxApplication
    {
        /// <summary>The object handed to RegisterAppStart; null until Initialize has run.</summary>
        public IMvxAppStart AppStart { get; private set; }

        /// <summary>Runs once, after the container is set (Mvx.SetContainer).</summary>
        public virtual void Initialize()
        {
        }

        protected void RegisterAppStart(IMvxAppStart appStart)
        {
            AppStart = appStart;
        }
    }
}
