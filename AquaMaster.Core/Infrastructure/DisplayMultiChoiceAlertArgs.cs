namespace AquaMaster.Core.Infrastructure
{
    /// <summary>
    /// An alert with two buttons: the dialog answers true for Accept (the fourth argument) and
    /// false for Cancel (the third).
    /// </summary>
    public class DisplayMultiChoiceAlertArgs
    {
        public DisplayMultiChoiceAlertArgs(string title, string message, string cancel, string accept)
        {
            Title = title;
            Message = message;
            Cancel = cancel;
            Accept = accept;
        }

        public string Title { get; }

        public string Message { get; }

        public string Cancel { get; }

        public string Accept { get; }
    }
}
