namespace BJSYGameCore
{
    public interface ILanguageManager
    {
        /// <summary>
        /// The text of sourceString in the current language.
        /// </summary>
        string getString(string sourceString);
    }
}
