namespace AquaMaster.Core.Infrastructure
{
    /// <summary>
    /// An alert with one button that closes it.
    /// </summary>
    public class DisplaySingleChoiceAlertArgs
    {
        public DisplaySingleChoiceAlertArgs(string title, string message, string cancel)
        {
            Title = title;
            Message = message;
            Cancel = cancel;
        }

        public string Title { get; }

        public string Message { get; }

        public string Cancel { get; }
    }
}
