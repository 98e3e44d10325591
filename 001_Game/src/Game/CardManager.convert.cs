/*
 * Converts card data that refers to old cards. A card definition is migrated first, then its own
 * references are rewritten, then each generated effect's references, in that order; a buff
 * definition only gets the effect rewrite.
 */
using BJSYGameCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using TouhouHeartstone;
using Debug = UnityEngine.Debug;

namespace Game
{
    public partial class CardManager : Manager
    public partial class CardManager : Manager
    {
        void applyConvert(CardDefine define)
        {
            // 老牌改新牌
            migrateCardToClassic(define);
            // 更改定义中对老牌的引用
            updateCardRefInDefine(define);
            // The effects are read only after the migration and the definition rewrite have run.
            var effects = define.getGeneratedEffects();
            foreach (var effect in effects)
            {
                // 更改脚本图中对老牌的引用
                updateCardRefInEffect(effect);
            }
        }

        void applyBuffConvert(GeneratedBuffDefine define)
        {
            foreach (var effect in define.effectList)
            {
                // 更改脚本图中对老牌的引用
                updateCardRefInEffect(effect);
            }
        }
    }
}
