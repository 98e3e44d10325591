using BJSYGameCore;

namespace MukioI18n
{
    public static class I18nUtility
    {
        /// <summary>
        /// The text in the current language of the game's translator; the text itself when there
        /// is no translator in the loaded scenes.
        /// </summary>
        public static string translate(this string text)
        {
            ITranslationProvider provider = findProvider();
            return provider != null ? provider._(text) : text;
        }

        /// <summary>
        /// The component of the loaded scenes that is an ITranslationProvider, or null.
        /// </summary>
        internal static ITranslationProvider findProvider()
        {
            return TransformHelper.findComponentInAllScenes<ITranslationProvider>();
        }
    }
}
