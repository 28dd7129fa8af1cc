/*
 * Writes a text dump into a fixed subfolder of the app's external files directory and shows a
 * toast with the file's path. An existing file of the same name is left untouched, though the
 * toast still reports its path. Any exception ends in a toast asking the user to grant storage
 * permission.
 */
namespace AqmAppsCommon.Droid
{
    using Android.Widget;
    using Android.App;
    using Java.IO;
    using AquaMaster.Core.EventLogger;
    using System;

    public class EventLoggerSaverDroid : IEventLoggerSaver
    {
        public async void Save(string fileName, string content)
        {
            try
            {
                var root = new File(Application.Context.GetExternalFilesDir("/"), "/VeloxNFC");
                if (!root.Exists())
                {
                    // Mkdirs also creates any missing parent folders.
                    root.Mkdirs();
                }
                var file = new File(root, fileName);
                if (!file.Exists())
                {
                    file.CreateNewFile();
                    file.Mkdir();

                    var writer = new FileWriter(file);
                    // Close runs in finally so the writer is released even if writing fails, and
                    // the exception then reaches the outer catch.
                    try
                    {
                        writer.Write(content);
                        writer.Flush();
                    }
                    finally
                    {
                        writer.Close();
                    }
                }

                Toast.MakeText(Application.Context, $"Nfc dump : {file.AbsolutePath}", ToastLength.Long).Show();
            }
            catch (Exception)
            {
                Toast.MakeText(Application.Context, "Need Storage Permission, set it in phone settings", ToastLength.Long).Show();
            }
        }
    }
}
