// Stands in for MvvmCross 5's Android part (MvvmCross.Platform.Droid: MvxAndroidTask; .Platform: the current top
// activity). Register MvxAndroidCurrentTopActivity as IMvxAndroidCurrentTopActivity in the start's container.
using Android.App;
using Android.Content;
using MvvmCross.Platform.Droid.Platform;

namespace MvvmCross.Platform.Droid
{
    /// <summary>Base of services that start an activity from the one in front.</summary>
    public abstract class MvxAndroidTask
    {
        protected void StartActivity(Intent intent)
        {
            Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity.StartActivity(intent);
        }
    }
}

namespace MvvmCross.Platform.Droid.Platform
{
    public interface IMvxAndroidCurrentTopActivity
    {
        Activity Activity { get; }
    }

    /// <summary>The activity in front: the last one created or resumed that has not finished.</summary>
    public class MvxAndroidCurrentTopActivity : IMvxAndroidCurrentTopActivity
    {
        public Activity Activity => Activity.Current;
    }
}
