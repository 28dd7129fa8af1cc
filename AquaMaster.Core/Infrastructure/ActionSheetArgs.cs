namespace AquaMaster.Core.Infrastructure
{
    /// <summary>
    /// An action sheet: the dialog answers with the text of the chosen button.
    /// </summary>
    public class ActionSheetArgs
    {
        public ActionSheetArgs(string title, string cancel, string destruction, params string[] buttons)
        {
            Title = title;
            Cancel = cancel;
            Destruction = destruction;
            Buttons = buttons;
        }

        public string Title { get; }

        public string Cancel { get; }

        public string Destruction { get; }

        public string[] Buttons { get; }
    }
}
