using System.Collections.Generic;
using UnityEngine;

namespace MukioI18n
{
    /// <summary>
    /// Translates a component of its GameObject: Translate runs at Start and whenever the game's
    /// translator changes language. Key is read once, before the first translation replaces it.
    /// </summary>
    public abstract class TranslateComponent<T> : MonoBehaviour where T : Component
    {
        private T _component;
        private ITranslationProvider _provider;
        private bool _keyRead;
        private string _key;

        protected T Component
        {
            get
            {
                if (_component == null)
                    _component = GetComponent<T>();
                return _component;
            }
        }

        /// <summary>
        /// The game's translator, found in the loaded scenes.
        /// </summary>
        protected ITranslationProvider provider
        {
            get
            {
                if (_provider == null || (_provider is Object obj && obj == null))
                    _provider = I18nUtility.findProvider();
                return _provider;
            }
        }

        public string Key
        {
            get
            {
                if (!_keyRead)
                {
                    _key = getKeyInner();
                    _keyRead = true;
                }
                return _key;
            }
        }

        public string Context => getContextInner();

        public abstract void Translate();

        protected abstract string getKeyInner();

        protected abstract string getContextInner();

        protected abstract string getCommentInner();

        /// <summary>
        /// The keys this component translates; by default its one Key.
        /// </summary>
        protected virtual IEnumerable<string> getKeysInner()
        {
            return Key == null ? new string[0] : new[] { Key };
        }

        protected void Start()
        {
            _ = Key;
            if (provider == null)
                return;
            provider.OnLanguageChange += Translate;
            Translate();
        }

        protected void OnDestroy()
        {
            if (_provider != null && !(_provider is Object obj && obj == null))
                _provider.OnLanguageChange -= Translate;
        }
    }
}
