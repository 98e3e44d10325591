/*
 * Supplies the builtin effect names of the AnimationManager on the same GameObject to the
 * translation system, with serialized comment and context and no single key.
 */
using MukioI18n;
using UnityEngine;

namespace Game
{
    [RequireComponent(typeof(AnimationManager))]
    public class AnimationManagerTranslator : TranslateComponent<AnimationManager>
    {
        [SerializeField]
        private string                     comment;
        [SerializeField]
        private string                     context;
        public override void Translate() { }
        protected override string getCommentInner()
        {
            return comment;
        }

        protected override string getContextInner()
        {
            return context;
        }

        protected override string getKeyInner()
        {
            return null;
        }

        /// <summary>
        /// Keys are the non-null builtin effect names, in serialized order.
        /// </summary>
        protected override System.Collections.Generic.IEnumerable<string> getKeysInner()
        {
            return Component.getBuiltinEffectNames();
        }
    }
}
