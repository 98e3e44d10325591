/*
 * Collects game-wide constants, enums, plain structs, delegates and interfaces across several
 * namespaces, with no logic of its own. The structs are value types, so assigning or passing one
 * copies every field. The two delegates resolve a reference to its define, and the interfaces
 * describe holders of color modifies and keyed animation references. Obsolete, Serializable,
 * TextArea and HideInInspector affect only compiler warnings and how Unity serializes and shows
 * fields.
 */
using System;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Marked Obsolete, so any use compiles with a warning; the members still have values 0 through
    /// 4 in declaration order.
    /// </summary>
    [Obsolete]
    public enum CardDefineSelect
    {
        Spell,
        Servant,
        Item,
        Master,
        Skill
    }

    public struct DeckDefine
    {
        public long ID;
        public string Name;

        /// <summary>
        /// Still a real field, so it takes space in every DeckDefine and can be set; any code that
        /// touches it gets a compiler warning.
        /// </summary>
        [Obsolete("use MasterCardRef instead")]
        public int MasterID;

        public DefineReference MasterCardRef;
    }

    /// <summary>
    /// Callback that resolves an action reference, together with a name, to its ActionDefine.
    /// </summary>
    public delegate ActionDefine ActionDefineFinder(ActionReference actRef, string name);

    /// <summary>
    /// The thirteen IDs are all negative and run without gaps from -2 down to -14; -1 and 0 are not
    /// used here.
    /// </summary>
    public static class ObsoletedActionDefineID
    {
        public const int DealSpecificDamageToSpecificNumberOfRandomTarget = -2;
        public const int DealSpecificSpellDamageToSpecificNumberOfRandomTarget = -3;
        public const int DealSpecificSpellDamageToTargets = -4;
        public const int GetCardsCount = -5;
        public const int GetCardsInDeckWithCondition = -6;
        public const int GetCardsWithCondition = -7;
        public const int GetRandomCardDefine = -8;
        public const int GetRandomCard = -9;
        public const int GetTarget = -10;
        public const int HealSpecificAmountToTargets = -11;
        public const int IsCardDefineCollectible = -12;
        public const int IsPlayerPileChanged = -13;
        public const int IsSpellCard = -14;
    }

    /// <summary>
    /// 规则实体类型
    /// </summary>
    public enum EffectType
    {
        Active,
        Passive,
        Event,
        Aura
    }

    public enum GameMode
    {
        none,
        local,
        remote,
        replay
    }

    /// <summary>
    /// Resolves an event reference to its EventDefine.
    /// </summary>
    public delegate EventDefine EventTriggerTimeFinder(EventReference eventRef);

    public struct GraphTypeInfo
    {
        public Type type;
        public string typeName;
        public bool portType;
        public Color color;
    }

    /// <summary>
    /// Contract for an object tied to one animation reference that keeps an indexed list of color
    /// modifies; clearColorModify takes an animation reference rather than an index.
    /// </summary>
    public interface IAnimationRef
    {
        DefineReference animRef { get; set; }

        Animations.ColorModifyData[] getColorModifies();
        Animations.ColorModifyData getColorModify(int index);
        void clearColorModify(DefineReference animRef);
        void addColorModify(Animations.ColorModifyData modify);
    }

    /// <summary>
    /// Contract for a skin with an integer id whose animation references are looked up and removed
    /// by string key; removeAnimRef returns an int.
    /// </summary>
    public interface ISkin
    {
        int skinId { get; set; }

        UI.SkinAnimationRef[] getAllAnimRefs();
        UI.SkinAnimationRef getAnimRef(string key);
        void addAnimRef(UI.SkinAnimationRef animRef);
        int removeAnimRef(string key);
    }

    public enum PlayerLoadState
    {
        None,
        Checking,
        Upload,
        Download,
    }

    /// <summary>
    /// Numbering starts at 1, so Build is 2 and the default value 0 of a TutorialID field matches
    /// no member.
    /// </summary>
    public enum TutorialID
    {
        PVE = 1,
        Build
    }
}

namespace Game.Animations
{
    public enum AnimationType
    {
        Camera,
        Area,
        Card,
        Vector,
        Projectile,
        Laser,
        World
    }

    /// <summary>
    /// An int constant rather than an enum member, so it compares with plain int values without a
    /// cast.
    /// </summary>
    public static class BuiltinAnimationID
    {
        public const int SUMMER_FIRE = 1;
    }

    public enum ColorTargetType
    {
        Renderer,
        MeshAnimator,
        Light,
        ParticleSystem
    }

    public enum EffectState
    {
        None,
        Started,
        Paused,
        Stopped,
        Finished,
        Dormant
    }

    /// <summary>
    /// Converts points between world space and the table's own space, one method for each
    /// direction.
    /// </summary>
    public interface IVFXTable
    {
        Vector3 WorldToTablePosition(Vector3 worldPos);
        Vector3 TableToWorldPosition(Vector3 tablePos);
    }

    public enum ParticleColorTarget
    {
        StartColor,
        ColorOverLifetime,
        ColorBySpeed,
        TrailColorOverLifetime,
        ColorOverTrail
    }

    public enum TableArea
    {
        None,
        AllField,
        EnemyField,
        SelfField
    }
}

namespace Game.BattleTable
{
    public enum CardChooseMode
    {
        None,
        Card,
        CardDefine,
    }

    public enum CardHighlightColor
    {
        None,
        Green,
        Yellow,
        Red
    }

    public enum EventAnimState
    {
        NotStarted,
        Started,
        StartFinished,
        Logic,
        Canceled,
        Finished
    }

    public enum PostProcessParameterType
    {
        Float,
        Vector2,
        Vector3,
        Vector4,
        Color
    }

    public enum PropertyNumberColor
    {
        White,
        Green,
        Red
    }

    public enum TargetSelectMode
    {
        Click,
        Drag
    }

    public enum TargetSelectType
    {
        None,
        Use,
        ServantBattlecry,
        Attack
    }
}

namespace Game.PVE
{
    public enum PVEStageState
    {
        Main,
        SelectCard
    }
}

namespace BelvoTro.Utilities
{
    /// <summary>
    /// Serializable so Unity can store it in assets and show it in the inspector; TextArea makes
    /// Content a multi-line text box there.
    /// </summary>
    [Serializable]
    public struct License
    {
        public string Title;
        public string Path;
        [TextArea]
        public string Content;
    }

    /// <summary>
    /// Field for field the same as the public fields of Unity's TextGenerationSettings, in a
    /// Serializable struct Unity can show in the inspector; HideInInspector keeps pivot and
    /// generationExtents serialized but off screen.
    /// </summary>
    [Serializable]
    public struct TextGenerationSettingsInternal
    {
        public Font font;
        [HideInInspector]
        public Vector2 pivot;
        [HideInInspector]
        public Vector2 generationExtents;
        public HorizontalWrapMode horizontalOverflow;
        public VerticalWrapMode verticalOverflow;
        public bool updateBounds;
        public int resizeTextMaxSize;
        public int resizeTextMinSize;
        public bool generateOutOfBounds;
        public bool resizeTextForBestFit;
        public TextAnchor textAnchor;
        public FontStyle fontStyle;
        public float scaleFactor;
        public bool richText;
        public float lineSpacing;
        public int fontSize;
        public Color color;
        public bool alignByGeometry;
    }
}

namespace PVE
{
    public static class GEMTAG
    {
        public const string ACTIVE = "active";
        public const string PASSIVE = "passive";
        public const string AURA = "aura";
        public const string CONDITION = "condition";
        public const string ACTION = "action";
        public const string PLAYED = "condition";
        public const string LASTWORD = "action";
        public const string TARGET = "target";
        public const string TARGET_SERVANT = "target_servant";
        public const string SERVANT = "servant";
        public const string SPELL = "spell";
    }
}
