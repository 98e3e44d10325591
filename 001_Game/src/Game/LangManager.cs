/*
 * Sets up the game's localisation. The serialized language codes are turned into cultures, a .mo
 * translation file is loaded for each into one shared `I18n` instance, and the manager keeps track
 * of the current culture. `loadAll` must run first, because it fills `cultures` and sets the first
 * culture from the system language. Every culture change passes through `CurrentCulture`, which
 * updates `I18n` and raises `OnCultureChange`, while `I18n`'s own language event is relayed as
 * `OnLanguageChange`. The translation methods hand straight through to `I18n`.
 */
using BJSYGameCore;
using MukioI18n;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UberLogger;
using UnityEngine;

namespace Game
{
    public class LangManager : Manager, ITranslationProvider, ILanguageManager
    {
        public const string CN = "zh-Hans";
        public const string EN = "en-US";
        public const string JP = "ja-JP";
        public const string SOURCE = "SOURCE";

        /// <summary>
        /// The format slot takes the language code with dashes turned into underscores; see
        /// `loadI18n`.
        /// </summary>
        [SerializeField] private string uiFilePath = "i18n/ui/{0}.mo";

        [SerializeField]
        private string[] langs = new string[] { CN, EN };

        [SerializeField]
        private string defaultLang = CN;

        [SerializeField] private bool dontLoadDefaultLang = true;
        private static readonly Dictionary<string, string> shortCodes = new Dictionary<string, string>
        {
            {SOURCE,"🌐"},
            {CN,"CN"},
            {EN,"EN"},
            {JP,"JP"},
        };

        /// <summary>
        /// Left empty until `loadAll` runs, and each call to `loadAll` appends the configured
        /// cultures again.
        /// </summary>
        private List<CultureInfo> cultures = new List<CultureInfo>();

        public event Action<CultureInfo> OnCultureChange;
        public event Action OnLanguageChange;

        public IEnumerable<CultureInfo> Cultures => cultures;

        /// <summary>
        /// Returns a copy, so callers cannot change the serialized array.
        /// </summary>
        public string[] getLanguages()
        {
            var ret = new string[langs.Length];
            Array.Copy(langs, 0, ret, 0, langs.Length);
            return ret;
        }

        /// <summary>
        /// `SOURCE` is placed first and is only a label, not a culture name; passing it to
        /// `setLanguage` goes through `new CultureInfo`.
        /// </summary>
        public string[] getLanguagesWithSource()
        {
            return langs.Prepend(SOURCE).ToArray();
        }

        public string getLanguageShortCode(string lang)
        {
            if (shortCodes.TryGetValue(lang, out var shortCode))
            {
                return shortCode;
            }
            return "??";
        }

        public string getDefaultLanguage()
        {
            return defaultLang;
        }

        public string getLanguage()
        {
            // `CurrentCulture` is null until `loadAll` or `setLanguage` has set it, so calling
            // this before then throws.
            return CurrentCulture.Name;
        }

        public string getSystemLanguage()
        {
            // Only English maps to `EN`; every other system language, Japanese included, falls
            // back to `CN`.
            if (Application.systemLanguage == SystemLanguage.English)
                return EN;
            return CN;
        }
        /// <summary>
        /// 设置语言
        /// </summary>
        /// <param name="cultureName"></param>
        public void setLanguage(string cultureName)
        {
            CurrentCulture = new CultureInfo(cultureName);
        }

        public void loadI18n(I18n i18n, string pathTemplate, string part)
        {
            foreach (var culture in cultures)
            {
                string cultureName = culture.Name;
                // With `dontLoadDefaultLang` set, the default language gets an empty table and no
                // file is read.
                if (cultureName == getDefaultLanguage() && dontLoadDefaultLang)
                {
                    i18n.AddEmpty(culture);
                }
                else
                {
                    UberDebug.Log($"加载语言{culture.Name}的{part}翻译文件");
                    // For example, "zh-Hans" becomes "zh_Hans", so with the default template the
                    // path is "i18n/ui/zh_Hans.mo".
                    var fileName = cultureName.Replace("-", "_");
                    try
                    {
                        var uiFilePath = string.Format(pathTemplate, fileName);
                        i18n.LoadFile(uiFilePath, culture);
                    }
                    catch (Exception ex)
                    {
                        UberDebug.LogError($"无法载入语言{cultureName}的{part}翻译文件, {ex.Message}");
                        // A failed load still registers an empty table, so the culture stays
                        // selectable and later cultures still load.
                        i18n.AddEmpty(culture);
                    }
                }
            }
        }

        public I18n i18n { get; } = new I18n();

        [Obsolete("Use _() instead.")]
        public string getString(string sourceString) => _(sourceString);

        public string _(string text) => i18n._(text);
        public string _(string text, params object[] args) => i18n._(text, args);
        public string _n(string text, string pluralText, long n) => i18n._n(text, pluralText, n);
        public string _n(string text, string pluralText, long n, params object[] args) => i18n._n(text, pluralText, n, args);
        public string _p(string context, string text) => i18n._p(context, text);
        public string _p(string context, string text, params object[] args) => i18n._p(context, text, args);
        public string _pn(string context, string text, string pluralText, long n) => i18n._pn(context, text, pluralText, n);
        public string _pn(string context, string text, string pluralText, long n, params object[] args) => i18n._pn(context, text, pluralText, n, args);

        public void loadAll()
        {
            cultures.AddRange(langs.Select(l => new CultureInfo(l)));

            loadI18n(i18n, uiFilePath, "UI");

            // Starts in the system language, not in `defaultLang`.
            CurrentCulture = new CultureInfo(getSystemLanguage());
        }

        protected override void onAwake()
        {
            base.onAwake();
            i18n.OnLanguageChange += OnLanguageChangeCallback;
        }

        public void OnLanguageChangeCallback()
        {
            OnLanguageChange?.Invoke();
        }

        #region 实现ITranslationProvider

        [Obsolete]
        I18n ITranslationProvider.i18n => i18n;

        public CultureInfo CurrentCulture
        {
            get => currentCulture;
            // The setter has no equality check, so assigning the same culture again still resets
            // `I18n` and raises `OnCultureChange`.
            set
            {
                currentCulture = value;
                i18n.SetLang(currentCulture);
                OnCultureChange?.Invoke(CurrentCulture);
            }
        }

        private CultureInfo currentCulture;

        #endregion 实现ITranslationProvider
    }
}
