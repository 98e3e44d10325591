using System;
using System.Globalization;

namespace MukioI18n
{
    /// <summary>
    /// The game's translator: the current culture, its catalogues, and an event raised when the
    /// language changes.
    /// </summary>
    public interface ITranslationProvider : ITranslator
    {
        [Obsolete]
        I18n i18n { get; }

        CultureInfo CurrentCulture { get; set; }

        event Action OnLanguageChange;
    }
}
