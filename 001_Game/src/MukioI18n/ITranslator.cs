namespace MukioI18n
{
    /// <summary>
    /// Gettext-style lookups: _ a text, _n a text with its plural chosen by n, _p a text in a
    /// context, _pn both. With args, the translation is a format string filled with them.
    /// </summary>
    public interface ITranslator
    {
        string _(string text);
        string _(string text, params object[] args);
        string _n(string text, string pluralText, long n);
        string _n(string text, string pluralText, long n, params object[] args);
        string _p(string context, string text);
        string _p(string context, string text, params object[] args);
        string _pn(string context, string text, string pluralText, long n);
        string _pn(string context, string text, string pluralText, long n, params object[] args);
    }
}
