namespace AquaMaster.Core.Services.Language
{
    public interface ITranslator
    {
        /// <summary>
        /// The text of the id in the current language; the id itself when there is none.
        /// </summary>
        string Translate(string id);
    }
}
