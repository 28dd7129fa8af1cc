/*
 * Builds an Android send intent with recipients, subject, body and attachments, then lets the user
 * choose a mail app through a chooser. Attachments are first written as files to the external
 * cache directory, and their file URIs go into the stream extra. The returned task is already
 * complete when the chooser starts, so it does not wait for the mail to be sent.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using AquaMaster.Core.Services;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid;
using MvvmCross.Platform.Droid.Platform;
using Java.IO;
using Path = System.IO.Path;
using Directory = System.IO.Directory;
using StringReader = System.IO.StringReader;


namespace AqmAppsCommon.Droid
{
    public class DroidMailService : MvxAndroidTask, IMailService
    {
        private const string FileExtension = ".txt";

        public bool CanSendEmail => true;

        public bool CanSendAttachments => true;

        /// <summary>
        /// One address is accepted for to and one for cc. Each is wrapped in a one-element array
        /// because the email extras take string arrays, and a null subject, body or title becomes
        /// an empty string.
        /// </summary>
        public Task ComposeEmail(string to, string cc = null, string subject = null, string body = null,
            bool isHtml = false, List<EmailAttachment> attachment = null, string dialogTitle = null)
        {
            var emailIntent = new Intent(Intent.ActionSendMultiple);

            if (!string.IsNullOrEmpty(to))
                emailIntent.PutExtra(Intent.ExtraEmail, new[] { to });

            if (!string.IsNullOrEmpty(cc))
                emailIntent.PutExtra(Intent.ExtraCc, new[] { cc });

            emailIntent.PutExtra(Intent.ExtraSubject, subject ?? string.Empty);

            body = body ?? string.Empty;
            if (isHtml)
            {
                emailIntent.SetType("text/html");
                // For HTML, the body is converted by Html.FromHtml into styled text before it goes
                // into the text extra.
                emailIntent.PutExtra(Intent.ExtraText, Html.FromHtml(body));
            }
            else
            {
                emailIntent.SetType("text/plain");
                emailIntent.PutExtra(Intent.ExtraText, body);
            }

            if (attachment != null)
            {
                var list = new JavaList<IParcelable>();

                foreach (var emailAttachment in attachment)
                {
                    // A name without an extension gets .txt, so log becomes log.txt while log.csv
                    // is kept. A file of the same name already in the cache is overwritten.
                    var file = Path.HasExtension(emailAttachment.FileName)
                                 ? new File(global::Android.App.Application.Context.ExternalCacheDir, emailAttachment.FileName)
                                 : new File(global::Android.App.Application.Context.ExternalCacheDir, emailAttachment.FileName + FileExtension);

                    // Each string in Content is printed as is, with no separator between strings,
                    // and is encoded as UTF-16.
                    using (var writer = new PrintStream(file, "UTF-16"))
                    {
                        foreach (var s in emailAttachment.Content)
                        {
                            writer.Print(s);
                        }
                        writer.Flush();
                    }

                    list.Add(global::Android.Net.Uri.FromFile(file));
                }

                emailIntent.PutParcelableArrayListExtra(Intent.ExtraStream, list);
            }

            StartActivity(Intent.CreateChooser(emailIntent, dialogTitle ?? string.Empty));

            return Task.FromResult(true);
        }
    }
}
