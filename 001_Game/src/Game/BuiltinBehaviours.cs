/*
 * Provides rendering helpers and catalog data for the card game. Two MeshRenderer extensions put a
 * sprite's texture, and optionally a centering tiling/offset, into a MaterialPropertyBlock.
 * BuiltinActionDefineID packs each built-in node's kind (function or action) and category into its
 * integer ID, and getNodeDefineType reads the kind back out. isBuiltinReference matches an
 * ActionReference against one of those IDs. CardPool holds one pool's definitions, skins and
 * localized data as parallel lists, can rewrite references from one pool to another, and can copy
 * itself by rebuilding every list from its elements' clone methods.
 */
using System;
using System.Collections.Generic;
using TouhouCardEngine;
using UI;
using UnityEngine;
using Random = UnityEngine.Random;
using BJSYGameCore;

namespace Game
{
    /// <summary>
    /// Extension methods that change only the renderer's per-instance property block, so the shared
    /// material asset stays the same for other renderers.
    /// </summary>
    internal static class MeshRendererHelper
    {
        /// <summary>
        /// Passing a block only saves an allocation; its earlier contents are replaced by the
        /// renderer's current values before the texture is set.
        /// </summary>
        public static void setSprite(this MeshRenderer mesh, Sprite sprite, MaterialPropertyBlock propertyBlock = null)
        {
            propertyBlock = propertyBlock ?? new MaterialPropertyBlock();
            // Unity's GetPropertyBlock clears the block and fills it with what the renderer
            // already has, so properties set elsewhere survive the SetPropertyBlock below.
            mesh.GetPropertyBlock(propertyBlock);
            // Unity's object truthiness treats both null and destroyed sprites as false, and
            // either case falls back to a plain white texture.
            var tex = sprite ? sprite.texture : Texture2D.whiteTexture;
            // The whole texture is bound and the sprite's rect is not applied here;
            // setTableImageSprite is the variant that also writes a tiling/offset.
            propertyBlock.SetTexture("_MainTex", tex);
            mesh.SetPropertyBlock(propertyBlock);
        }

        /// <summary>
        /// Returns (scaleX, scaleY, offsetX, offsetY) in _MainTex_ST order, scaling only
        /// horizontally and centering the sampled region. Example: a 200x100 sprite gives aspect 2,
        /// scaleX 0.5 and offsetX 0.25, so the middle half of the width is sampled. A 100x200
        /// sprite gives scaleX 2 and offsetX -0.5, so sampling runs past 0..1 and the texture wrap
        /// mode decides what shows there.
        /// </summary>
        public static Vector4 getTableImageSpriteST(this Sprite sprite)
        {
            // These defaults form the identity tiling (1,1,0,0), which is returned unchanged for a
            // null or destroyed sprite.
            float scaleX = 1, scaleY = 1, offsetX = 0, offsetY = 0;
            if (sprite)
            {
                var aspectRatio = sprite.rect.width / sprite.rect.height;
                scaleX = 1 / aspectRatio;
                // Integer division 1 / 1 yields 1, so the vertical axis is never scaled and
                // offsetY stays 0.
                scaleY = 1 / 1;
                // Offset (1 - scale) / 2 shifts the window so equal margins are cut on each side.
                // For scale 0.5 this is 0.25.
                offsetX = (1f - scaleX) * 0.5f;
                offsetY = (1f - scaleY) * 0.5f;
            }

            return new Vector4(scaleX, scaleY, offsetX, offsetY);
        }

        /// <summary>
        /// Same property-block flow as setSprite, plus the centering tiling/offset from
        /// getTableImageSpriteST.
        /// </summary>
        public static void setTableImageSprite(this MeshRenderer mesh, Sprite sprite, MaterialPropertyBlock propertyBlock = null)
        {
            propertyBlock = propertyBlock ?? new MaterialPropertyBlock();
            mesh.GetPropertyBlock(propertyBlock);
            var tex = sprite ? sprite.texture : Texture2D.whiteTexture;

            // Calling an extension method on a null reference is legal in C#, and
            // getTableImageSpriteST checks the sprite itself, so a null sprite gets the identity
            // tiling together with the white texture.
            var st = sprite.getTableImageSpriteST();
            propertyBlock.SetTexture("_MainTex", tex);
            // _MainTex_ST is Unity's naming convention for a texture's tiling/offset. It changes
            // the image only if the shader reads it, for example through TRANSFORM_TEX.
            propertyBlock.SetVector("_MainTex_ST", st);
            mesh.SetPropertyBlock(propertyBlock);
        }
    }

    /// <summary>
    /// Built-in node IDs follow the pattern type base + category + index. For example, GetCardCost
    /// 102005 = Type_Function 100000 + Category_Card 2000 + 5, and Damage 202001 = Type_Action
    /// 200000 + Category_Card 2000 + 1. Each name maps to one number, so a new entry needs a number
    /// no other name uses in its category range.
    /// </summary>
    public static class BuiltinActionDefineID
    {
        /// <summary>
        /// These two bases are what getNodeDefineType uses to tell function nodes from action
        /// nodes.
        /// </summary>
        public const int Type_Function = 100000, Type_Action = 200000;
        public const int Category_Game = 0;
        public const int Category_Player = 1000;
        public const int Category_Card = 2000;
        public const int Category_CardDefine = 3000;
        public const int Category_CardSnapshot = 4000;
        public const int Category_Pile = 5000;
        public const int Category_Buff = 6000;
        public const int Category_Effect = 7000;
        public const int Category_Event = 8000;
        public const int Category_EventRecord = 9000;
        public const int Category_Action = 10000;
        public const int Category_Collection = 11000;
        public const int Category_Other = 12000;
        public const int Category_Map = 13000;

        /// <summary>
        /// Integer division drops the lower five digits, and only IDs from 100000 to 199999 reduce
        /// back to exactly 100000. Example: 102005 / 100000 = 1, times 100000 = 100000, so it is a
        /// Function. 201003 gives 200000, so it is an Action. Every other value, including 0,
        /// negatives and 300000 or more, also falls through to Action.
        /// </summary>
        public static NodeDefineType getNodeDefineType(this int id)
        {
            if (id / Type_Function * Type_Function == Type_Function)
            {
                return NodeDefineType.Function;
            }

            return NodeDefineType.Action;
        }

        /// <summary>
        /// Player functions, category 1000 (101xxx).
        /// </summary>
        public const int GetPile_Obsolete = 101001;
        public const int GetPlayerProp = 101002;
        public const int GetPlayerOpponent = 101003;
        public const int GetPlayerMaster = 101004;
        public const int GetCurrentPlayer = 101005;
        public const int GetPlayerHands = 101006;
        public const int GetPlayerGraveCards = 101007;
        public const int GetPlayerDeckCards = 101008;
        public const int GetPlayerHeadCards = 101009;
        public const int GetPlayerSkill = 101010;
        public const int GetPlayerItem = 101011;
        public const int DoesPlayerHaveItem = 101012;
        public const int GetPlayerWarpCards = 101013;
        public const int GetPlayerGem = 101014;
        public const int GetPlayerMaxGem = 101015;
        public const int GetPlayerSpellDamage = 101016;
        public const int GetPile = 101017;
        public const int GetPlayerTurnCount = 101018;
        public const int IsOffensivePlayer = 101019;
        public const int GetAllPlayers = 101020;
        public const int GetFatigue = 101021;
        public const int GetPlayerOfTurn = 101022;

        /// <summary>
        /// Card functions, category 2000 (mostly 102xxx).
        /// </summary>
        public const int ThisCard = 102001;
        public const int IsCardOfType_Obs_CardType = 102002;
        public const int CardHasKeyword = 102003;
        public const int GetCardProp_Obsolete = 102004;
        public const int GetCardCost = 102005;
        public const int GetCardAttack = 102006;
        public const int GetCardMaxLife = 102007;
        public const int GetCardCurrentLife = 102008;
        public const int GetUniquePropertyName = 102009;
        public const int GetCardOwner = 102010;
        public const int GetCardSpellDamage = 102011;
        public const int GetAllServants = 102012;
        public const int GetAllCharacters = 102013;
        public const int GetFriendlyServants = 102014;
        public const int GetFriendlyCharacters = 102015;
        public const int GetEnemyServants = 102016;
        public const int GetEnemyCharacters = 102017;
        public const int IsDead = 102018;
        public const int GetArmor = 102019;
        public const int GetNearbyCards = 102020;
        public const int CardHasBattlecry = 102021;
        public const int CardHasDeathrattle = 102022;
        public const int GetValidCardTargets = 102023;
        public const int GetValidAttackTargets = 102024;
        public const int IsCharged = 102025;
        public const int GetChargedLevel = 102026;
        public const int GetCardProp = 102027;
        public const int CardIsTrap = 102028;
        public const int GetCardPile = 102029;
        public const int IsCardPropVisibleTo = 106030;
        public const int IsCardVisibleTo = 106031;
        public const int IsCardOfType = 102032;
        public const int CardHasTag = 102033;
        public const int GetCardTagList = 102034;
        public const int GetCardPropName = 102035;

        /// <summary>
        /// Card-define functions, category 3000 (103xxx).
        /// </summary>
        public const int GetAllCardDefines = 103001;
        public const int GetCardDefine = 103002;
        public const int GetCardDefineArray = 103003;
        public const int CardDefineHasTag = 103004;
        public const int IsCardDefineOfType_Obs_CardType = 103005;
        public const int CardDefineHasKeyword = 103006;
        public const int GetCardDefinesOfCardArray = 103007;
        public const int GetCardDefineOfCard = 103008;
        public const int GetCardDefineProp_Obsolete = 103009;
        public const int GetCardDefineCost = 103010;
        public const int GetCardDefineAttack = 103011;
        public const int GetCardDefineMaxLife = 103012;
        public const int GetCardDefineSpellDamage = 103013;
        public const int IsCardDefineToken = 103014;
        public const int GetCardDefineSkill = 103015;
        public const int GetCardDefineCharacter = 103016;
        public const int CardDefineHasBattlecry = 103017;
        public const int CardDefineHasDeathrattle = 103018;
        public const int GetCardDefineTagList = 103019;
        public const int GetCardDefineProp = 103020;
        public const int CardDefineIsTrap = 103021;
        public const int GetValidCardDefineTargets = 103022;
        public const int GetCardDefineType = 103023;
        public const int IsCardDefineOfType = 103024;
        public const int GetCardPoolOfCardDefine = 103025;

        /// <summary>
        /// Card-snapshot functions, category 4000 (104xxx).
        /// </summary>
        public const int GetCardOfCardSnapshot = 104001;
        public const int GetCardDefineOfCardSnapshot = 104002;
        public const int CheckCardSnapshotType_Obs_CardType = 104003;
        public const int CardSnapshotHasKeywords = 104004;
        public const int GetCardSnapshotProp = 104005;
        public const int GetCardSnapshotCost = 104006;
        public const int GetCardSnapshotAttack = 104007;
        public const int GetCardSnapshotMaxLife = 104008;
        public const int GetCardSnapshotLife = 104009;
        public const int GetCardSnapshotOwner = 104010;
        public const int GetCardSnapshotArmor = 104011;
        public const int IsCardSnapshotCharged = 104012;
        public const int GetCardSnapshotChargedLevel = 104013;
        public const int DoesCardSnapshotHaveBattlecry = 104014;
        public const int DoesCardSnapshotHaveDeathrattle = 104015;
        public const int CardSnapshotIsTrap = 104016;
        public const int CheckCardSnapshotType = 104017;

        public const int CardSnapshotHasTag = 104018;
        public const int GetCardSnapshotTagList = 104019;

        /// <summary>
        /// Pile functions, category 5000 (105xxx).
        /// </summary>
        public const int CheckCardPile_Obsolete = 105001;
        public const int GetCardsInPile = 105002;
        public const int GetPileName = 105003;
        public const int GetOwnerOfPile = 105004;
        public const int CheckCardPile = 105005;

        /// <summary>
        /// Buff functions, category 6000 (106xxx).
        /// </summary>
        public const int ThisBuff = 106001;
        public const int GetBuffDefine = 106002;
        public const int HasBuff = 106003;
        public const int GetBuffProp = 106004;
        public const int GetBuffDefineOfBuff = 106005;
        public const int GetAllBuffsOnCard = 106006;
        public const int IsBuffPropVisibleTo = 106007;

        /// <summary>
        /// Effect functions, category 7000 (107xxx).
        /// </summary>
        public const int ThisEffect = 107001;
        public const int EffectHasTag = 107002;
        public const int GetEffectProp = 107003;
        public const int GetAllCardEffects = 107004;
        public const int GetAllBuffEffects = 107005;

        public const int GetAllCardDefineEffects = 107006;
        public const int GetValidEffectTargets = 107007;
        public const int CheckEffectType = 107008;
        public const int GetEffectCardDefineOrBuffDefine = 107009;
        public const int CheckEventEffectType = 107010;
        /// <summary>
        /// Event functions, category 8000 (108xxx).
        /// </summary>
        public const int ThisEvent = 108001;
        public const int GetEventVariable = 108002;
        public const int CastEventType = 108003;
        public const int CheckEventType = 108004;

        public const int GetEventsThisGame = 108005;
        public const int GetEventsThisTurn = 108006;
        public const int GetEventsInTurnsBefore = 108007;
        public const int GetCardSnapshotBeforeEvent = 108008;
        public const int GetCardSnapshotAfterEvent = 108009;
        public const int GetEventRepeatTimes = 108010;
        public const int GetTurnOfEvent = 108011;

        public const int GetParentOfEvent = 108012;
        public const int GetChildrenOfEvent = 108013;
        public const int GetChainOfEvent = 108014;
        public const int GetChildrenOfEventBefore = 108015;
        public const int GetChildrenOfEventAfter = 108016;
        /// <summary>
        /// Event-record functions, category 9000 (109xxx).
        /// </summary>
        public const int GetTurnCount_Obsolete = 109001;
        public const int GetEventRecordVariable = 109002;
        public const int CheckEventRecordType = 109003;
        public const int GetEventRecordsThisGame = 109004;
        public const int GetEventRecordsThisTurn = 109005;

        public const int GetEventRecordsInTurnsBefore = 109006;
        public const int GetCardSnapshotOfEvent = 109007;
        public const int GetTurnCount = 109008;
        public const int CastEventRecordType = 109009;
        /// <summary>
        /// Collection functions, category 11000 (111xxx).
        /// </summary>
        public const int CreateArray = 111001;

        public const int AddElementToArray = 111002;
        public const int Where_Obsolete = 111003;

        public const int GetCount = 111004;
        public const int Contains = 111005;
        public const int OrderBy_Obsolete = 111006;
        public const int GetElementByIndex = 111007;

        public const int GetRandomElement = 111008;
        public const int ReverseCollection = 111009;
        public const int Distinct = 111010;
        public const int Except = 111011;
        public const int Where = 111012;

        public const int OrderBy = 111013;
        public const int Sum = 111014;
        public const int Min = 111015;
        public const int Max = 111016;
        public const int Average = 111017;
        public const int Concat = 111018;

        public const int Union = 111019;
        public const int Intersect = 111020;
        public const int IsSubset = 111021;
        public const int All = 111022;
        public const int Any = 111023;
        public const int First = 111024;

        public const int Last = 111025;
        public const int Take = 111026;
        public const int Skip = 111027;
        public const int RandomTake = 111028;
        public const int TakeWhile = 111029;
        public const int SkipWhile = 111030;

        public const int Select = 111031;
        public const int Randomize = 111032;
        public const int ContentEquals = 111033;
        public const int IndexOf = 111034;
        public const int Merge = 111035;
        public const int CastCollectionType = 111036;
        /// <summary>
        /// Map functions, category 13000 (113xxx). They are declared among the collections but
        /// carry their own category.
        /// </summary>
        public const int CreateMapCollection = 113001;
        public const int HasMap = 113002;
        public const int GetMapValue = 113003;
        public const int GetMapKeys = 113004;
        public const int GetMapValues = 113005;

        /// <summary>
        /// Constants, comparisons, arithmetic, logic and temp-variable reads use category 12000
        /// (112xxx), the Category_Other slot.
        /// </summary>
        public const int BooleanConst = 112001;
        public const int Compare = 112002;
        public const int IntegerConst = 112003;
        public const int IntegerOperation = 112004;
        public const int LogicOperation = 112005;
        public const int StringConst = 112006;
        public const int GetTempVar = 112007;
        public const int RandomInt = 112008;
        public const int IsNotExists = 112009;
        public const int ChooseIf = 112010;
        /// <summary>
        /// From here on, IDs start at Type_Action 200000, so getNodeDefineType reports all of them
        /// as actions. These first ones are in the game category (2000xx).
        /// </summary>
        public const int MakePlayersWin = 200001;

        public const int MakePlayersLose = 200002;
        public const int MakePlayersDraw = 200003;
        public const int CreatePile = 200004;
        public const int RemovePile = 200005;
        public const int MoveCardFromPileToPile = 200006;
        /// <summary>
        /// Player actions (201xxx).
        /// </summary>
        public const int SetPlayerGem = 201001;
        public const int SetPlayerProp = 201002;
        public const int DrawTargetCard = 201003;
        public const int SelectOneFromCards_Obs_Rule = 201004;
        public const int SelectOneFromCardDefines_Obs_Rule = 201005;

        public const int ResetSkill = 201006;
        public const int DestroyItem = 201007;
        public const int AddPlayerGem = 201008;
        public const int SetPlayerMaxGem = 201009;
        public const int AddPlayerMaxGem = 201010;
        public const int FaithDuel_Obsolete = 201011;
        public const int FaithDuel = 201012;

        public const int SetFatigue = 201013;
        public const int AddFatigue = 201014;
        public const int TakeFatigueDamage = 201015;
        public const int SelectOneFromCards = 201016;
        public const int SelectOneFromCardDefines = 201017;
        /// <summary>
        /// Card actions (202xxx).
        /// </summary>
        public const int Damage = 202001;
        public const int Discard_Obs_Mass = 202002;
        public const int CreateTokenToField = 202003;
        public const int CreateTokenToHand = 202004;
        public const int CreateTokenToDeck = 202005;

        public const int CreateTokenToItem = 202006;
        public const int SetCardProp_Obsolete = 202007;
        public const int DealDamageOrSpellDamage_Obsolete = 202008;
        public const int DealDamageSplitAmong_Obsolete = 202009;
        public const int DealDamageToRandomTargets_Obsolete = 202010;
        public const int DealSpellDamageToTargets = 202011;

        public const int DealSpecificSpellDamageToRandomTargets = 202012;
        public const int HealTargets_Obs_Mass = 202013;
        public const int Shackle = 202014;
        public const int Seal_Obs_Mass = 202015;
        public const int Kill = 202016;
        public const int ForceUpdateCardsState = 202017;

        public const int AddAmountOfArmor = 202018;
        public const int AddArmor = 202019;
        public const int LoseArmor = 202020;
        public const int TriggerCardBattlecries = 202021;
        public const int TriggerCardDeathrattles = 202022;
        public const int TriggerCardActiveEffect = 202023;
        public const int ResetCard = 202024;
        public const int ForceAttack = 202025;
        public const int AddAttackChance = 202026;
        public const int RevealCard = 202027;

        public const int TakeControl = 202028;
        public const int SetCardDefineOfCard = 202029;
        public const int TriggerCardDefineBattlecries = 202030;
        public const int TriggerCardDefineDeathrattles = 202031;
        public const int TriggerCardDefineActiveEffect = 202032;
        public const int SetChargedLevel = 202033;
        public const int DealDamageOrSpellDamage_Obs_Mass = 202034;
        public const int DealDamageSplitAmong_Obs_Mass = 202035;
        public const int DealDamageToRandomTargets_Obs_Mass = 202036;
        public const int SetCardProp = 202037;

        public const int Discard = 202038;
        public const int HealTargets_Obs_Rule = 202039;
        public const int Seal = 202040;
        public const int DealDamageOrSpellDamage = 202041;
        public const int DealDamageSplitAmong = 202042;

        public const int DealDamageToRandomTargets = 202043;
        public const int CloneCard = 202044;
        public const int CreateTokenToHead = 202045;
        public const int CreateTokenToPile = 202046;
        public const int HealTargets = 202047;

        public const int SetCardPropVisibility = 202048;
        public const int SetCardVisibility = 202049;
        /// <summary>
        /// Card-define actions (203xxx).
        /// </summary>
        public const int RevealCardDefine = 203001;
        public const int CloneCardDefine = 203002;

        public const int SetCardDefineProp = 203003;
        public const int ConjoinCardDefines = 203004;
        /// <summary>
        /// Buff actions (206xxx).
        /// </summary>
        public const int AddBuff = 206001;
        public const int RemoveBuff = 206002;
        public const int SetBuffProp = 206003;
        public const int SetBuffPropVisibility = 206004;

        /// <summary>
        /// Effect actions (207xxx).
        /// </summary>
        public const int TriggerEffect = 207001;

        /// <summary>
        /// Event actions (208xxx). These alter or stop the event currently being handled.
        /// </summary>
        public const int SetEventVariable = 208001;
        public const int StopEvent = 208002;
        public const int ChangeAttackTarget = 208003;
        public const int ChangeUseTarget = 208004;
        public const int DamageEvent_ChangeTarget = 208005;
        public const int DamageEvent_ChangeSource = 208006;
        public const int DamageEvent_ChangeValue = 208007;

        public const int HealEvent_ChangeValue = 208008;
        public const int SetEventRepeatTimes = 208009;
        /// <summary>
        /// Card-moving actions, category 10000 (210xxx).
        /// </summary>
        public const int SimpleDraw = 210001;
        public const int MoveToField = 210002;
        public const int MoveToHand = 210003;
        public const int MoveToDeck = 210004;

        public const int MoveToGrave = 210005;
        public const int MoveToHead = 210006;
        public const int MoveToItem = 210007;
        public const int MoveToWarp = 210008;
        /// <summary>
        /// Collection and map actions (211xxx, 213xxx).
        /// </summary>
        public const int ForeachAction = 211001;
        public const int SetMap = 213001;
        public const int RemoveMap = 213002;

        /// <summary>
        /// Flow-control and temp-variable actions, category 12000 (212xxx).
        /// </summary>
        public const int BranchAction = 212001;
        public const int ForAction = 212002;
        public const int DoUntilAction_Obsolete = 212003;
        public const int SetTempVar = 212004;
        public const int DoUntilAction = 212005;
        public const int Break = 212006;
        public const int Continue = 212007;
    }

    public static class ActionReferenceHelper
    {
        /// <summary>
        /// A reference counts as built-in only when its cardPoolId is 0 and its defineId equals the
        /// given constant. For example, a reference with pool 0 and define 202001 matches
        /// BuiltinActionDefineID.Damage. A null reference returns false rather than throwing.
        /// </summary>
        public static bool isBuiltinReference(this ActionReference actRef, int id)
        {
            if (actRef == null)
            {
                return false;
            }

            return actRef.cardPoolId == 0 &&
                actRef.defineId == id;
        }
    }

    //用于包含所有插件资源的数据结构
    [Serializable]
    public partial class CardPool : ICloneable
    {
        /// <summary>
        /// Card definitions. Together with the buff, action and rule-logic lists below, these are
        /// the lists replaceReference rewrites.
        /// </summary>
        public List<CardDefine> cardDefineList = new List<CardDefine>();

        public List<CardSkinData> cardSkinList = new List<CardSkinData>();

        public List<GeneratedBuffDefine> buffDefineList = new List<GeneratedBuffDefine>();

        public List<BuffSkin> buffSkinList = new List<BuffSkin>();

        /// <summary>
        /// Action definitions. Their references to other pools are rewritten by replaceReference
        /// like the card definitions.
        /// </summary>
        public List<GeneratedActionDefine> actionDefineList = new List<GeneratedActionDefine>();

        /// <summary>
        /// Animation, event, skin and localization lists are copied by Clone but not touched by
        /// replaceReference.
        /// </summary>
        public List<Animations.GeneratedAnimationDefine> animationDefineList = new List<Animations.GeneratedAnimationDefine>();

        public List<EventDefine> eventDefineList = new List<EventDefine>();

        public List<TouhouHeartstone.GeneratedRuleLogic> ruleLogicList = new List<TouhouHeartstone.GeneratedRuleLogic>();

        /// <summary>
        /// Localized strings, looked up by key through LocalizeHelper in getLocalizedString.
        /// </summary>
        public List<LocalizedString> localizedStringList = new List<LocalizedString>();

        /// <summary>
        /// Localized resources, looked up by key in getLocalizedResource. Clone copies them with
        /// LocalizedResource's copy constructor.
        /// </summary>
        public List<LocalizedResource> localizedResourceList = new List<LocalizedResource>();

        /// <summary>
        /// Null by default. Clone copies it unchanged.
        /// </summary>
        public string originLanguage = null;

        /// <summary>
        /// Repoints, in place, every reference from the old pool to the new pool in the card, buff,
        /// action and rule-logic definitions. Each definition receives the same predicate, a match
        /// on oldCardPoolRef, and the same replacer, which swaps in the new pool id. Each list is
        /// handled independently, so the order of the four loops does not change the result.
        /// </summary>
        public void replaceReference(CardPoolReference oldCardPoolRef, CardPoolReference newCardPoolRef)
        {
            foreach (var define in cardDefineList)
            {
                define.ReplaceReference(v => ReferenceHelper.IsReferenceFrom(v, oldCardPoolRef),
                    v =>
                    {
                        // Logs each rewritten reference with its new pool, so a bulk repoint can
                        // be traced in the console.
                        Debug.Log($"将{v}的卡池id替换为{newCardPoolRef}");
                        return ReferenceHelper.ReplaceCardPoolId(v, newCardPoolRef);
                    });
            }

            foreach (var define in buffDefineList)
            {
                define.ReplaceReference(v => ReferenceHelper.IsReferenceFrom(v, oldCardPoolRef),
                    v =>
                    {
                        Debug.Log($"将{v}的卡池id替换为{newCardPoolRef}");
                        return ReferenceHelper.ReplaceCardPoolId(v, newCardPoolRef);
                    });
            }

            foreach (var define in actionDefineList)
            {
                define.ReplaceReference(v => ReferenceHelper.IsReferenceFrom(v, oldCardPoolRef),
                    v =>
                    {
                        Debug.Log($"将{v}的卡池id替换为{newCardPoolRef}");
                        return ReferenceHelper.ReplaceCardPoolId(v, newCardPoolRef);
                    });
            }

            foreach (var define in ruleLogicList)
            {
                define.ReplaceReference(v => ReferenceHelper.IsReferenceFrom(v, oldCardPoolRef),
                    v =>
                    {
                        Debug.Log($"将{v}的卡池id替换为{newCardPoolRef}");
                        return ReferenceHelper.ReplaceCardPoolId(v, newCardPoolRef);
                    });
            }
        }

        /// <summary>
        /// Only delegates the key lookup to LocalizeHelper. What a missing key returns is decided
        /// there.
        /// </summary>
        public LocalizedString getLocalizedString(string key)
        {
            return LocalizeHelper.getLocalizedObject(localizedStringList, key);
        }

        public LocalizedResource getLocalizedResource(string key)
        {
            return LocalizeHelper.getLocalizedObject(localizedResourceList, key);
        }

        /// <summary>
        /// Builds a new CardPool whose lists are new List instances filled by each element's own
        /// copy method, so adding to or removing from the copy's lists does not affect this pool.
        /// How deep each element is copied depends on that element's Clone, cloneValue or copy
        /// constructor. Any list field set to null would throw at its ConvertAll call.
        /// </summary>
        public CardPool Clone()
        {
            return new CardPool
            {
                originLanguage = originLanguage,
                cardDefineList = cardDefineList.ConvertAll(cd => cd.Clone()),
                cardSkinList = cardSkinList.ConvertAll(cs => cs.Clone()),
                buffDefineList = buffDefineList.ConvertAll(bd => bd.Clone() as GeneratedBuffDefine),
                buffSkinList = buffSkinList.ConvertAll(bs => bs.Clone()),
                actionDefineList = actionDefineList.ConvertAll(ad => ad.Clone()),
                animationDefineList = animationDefineList.ConvertAll(ad => ad.Clone()),
                eventDefineList = eventDefineList.ConvertAll(ed => ed.cloneValue()),
                ruleLogicList = ruleLogicList.ConvertAll(r => r.cloneValue()),
                localizedStringList = localizedStringList.ConvertAll(s => s.Clone()),
                localizedResourceList = localizedResourceList.ConvertAll(r => new LocalizedResource(r))
            };
        }

        /// <summary>
        /// The explicit ICloneable implementation lets untyped callers get the same copy, while
        /// direct callers use the public Clone that returns CardPool.
        /// </summary>
        object ICloneable.Clone() => Clone();
    }
}
