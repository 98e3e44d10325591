using System;
using System.Collections.Generic;
using System.Globalization;
using NGettext;

namespace MukioI18n
{
    /// <summary>
    /// Gettext catalogues, one per culture, and the current one that the lookups use. Before a
    /// language is set, and for a culture without a catalogue, texts translate to themselves.
    /// </summary>
    public class I18n : ITranslator
    {
        private readonly Dictionary<string, ICatalog> _catalogs = new Dictionary<string, ICatalog>();
        private ICatalog _current = new Catalog(CultureInfo.InvariantCulture);

        /// <summary>
        /// Raised by SetLang.
        /// </summary>
        public event Action OnLanguageChange;

        /// <summary>
        /// Loads the .mo file at path, relative to the streaming assets, as the culture's
        /// catalogue.
        /// </summary>
        public void LoadFile(string path, CultureInfo culture)
        {
            using (var stream = FileLoader.ReadStreamingAsset(path))
            {
                _catalogs[culture.Name] = new Catalog(stream, culture);
            }
        }

        /// <summary>
        /// Gives the culture a catalogue with no translations.
        /// </summary>
        public void AddEmpty(CultureInfo culture)
        {
            _catalogs[culture.Name] = new Catalog(culture);
        }

        /// <summary>
        /// The culture's catalogue, or an empty one when it has none.
        /// </summary>
        public ICatalog GetCatalog(CultureInfo culture)
        {
            if (_catalogs.TryGetValue(culture.Name, out var catalog))
                return catalog;
            return new Catalog(culture);
        }

        /// <summary>
        /// Makes the culture's catalogue the current one and raises OnLanguageChange.
        /// </summary>
        public void SetLang(CultureInfo culture)
        {
            _current = GetCatalog(culture);
            OnLanguageChange?.Invoke();
        }

        public string _(string text) => _current.GetString(text);
        public string _(string text, params object[] args) => _current.GetString(text, args);
        public string _n(string text, string pluralText, long n) => _current.GetPluralString(text, pluralText, n);
        public string _n(string text, string pluralText, long n, params object[] args) => _current.GetPluralString(text, pluralText, n, args);
        public string _p(string context, string text) => _current.GetParticularString(context, text);
        public string _p(string context, string text, params object[] args) => _current.GetParticularString(context, text, args);
        public string _pn(string context, string text, string pluralText, long n) => _current.GetParticularPluralString(context, text, pluralText, n);
        public string _pn(string context, string text, string pluralText, long n, params object[] args) => _current.GetParticularPluralString(context, text, pluralText, n, args);
    }
}
