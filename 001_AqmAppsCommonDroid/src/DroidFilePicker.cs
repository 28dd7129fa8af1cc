/*
 * Starts the system content chooser for any file type from the current top activity and returns a
 * completed task at once. The picked file arrives later in that activity's result callback, which
 * tells the two kinds apart by the request code.
 */
using System.Threading.Tasks;
using Android.Content;
using AquaMasterCommon;
using MvvmCross.Platform.Droid.Platform;

namespace AqmAppsCommon.Droid
{
    public class DroidFilePicker : IFilePicker
    {
        private readonly IMvxAndroidCurrentTopActivity _topActivity;
        public const int DdfRequestCode = 6543;
        public const int FirmwareRequestCode = 6544;

        public DroidFilePicker(IMvxAndroidCurrentTopActivity topActivity)
        {
            _topActivity = topActivity;
        }

        public Task Pick(FilePickerType type)
        {
            var intent = new Intent(Intent.ActionGetContent);
            intent.AddCategory(Intent.CategoryOpenable);
            intent.SetType("*/*");
            // DDF picks use 6543 and every other type uses 6544, so the result handler must match
            // these constants.
            _topActivity.Activity.StartActivityForResult(intent, type == FilePickerType.Ddf ? DdfRequestCode : FirmwareRequestCode);
            return Task.FromResult(true);
        }
    }
}
