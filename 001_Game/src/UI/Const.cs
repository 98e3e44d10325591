/*
 * Defines the view-data structs, enums and constants that the UI layer fills and reads, with no
 * logic of its own. Most structs are flat sets of display values such as strings, sprites, flags
 * and indexes, and as value types they are copied on each assignment. Several enums and one flags
 * enum choose modes and hidden parts for views, while VisualEffectPosition names int position
 * codes. The action node graph types describe ports, connections between node items and the value
 * kinds a port can carry.
 */
using System;
using Game;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using UnityEngine;

namespace UI
{
    public struct ActionPortDefineViewData
    {
        public string typeName;
        public string name;
    }

    public enum ActionPortDefineType
    {
        Input,
        Output,
    }

    /// <summary>
    /// Serializable and internal, so only this assembly can use it; one entry joins an output slot
    /// of one node item to an input slot of another, each given by node and index, along with the
    /// ActionNodeGraphLine for it.
    /// </summary>
    [System.Serializable]
    internal struct ActionNodeConnectionData
    {
        public ActionNodeItem outputNode;
        public int outputIndex;
        public ActionNodeItem inputNode;
        public int inputIndex;
        public ActionNodeGraphLine line;
    }

    public enum ActionNodeConnectionType
    {
        action,
        value
    }

    /// <summary>
    /// The first member none is 0 and is the default for an unset field; any follows as 1.
    /// </summary>
    public enum ActionNodeValueType
    {
        none,
        any,
        integer,
        real,
        boolean,
        text,
        enumValue,
        pileNameCollection,
        pileNameRange,
        effectTagCollection,
        actionNode,
        cardReference,
        cardPoolReference,
        keyword,
        cardTag,
        keywordCollection,
        cardTagCollection,
        effectTag,
        eventReference,
        eventTriggerTime,
        cardPropertyNameSet,
        cardPropertyNameGet,
        cardDefinePropertyNameSet,
        cardDefinePropertyNameGet,
        pileName,
        eventVarName,
        buffReference,
        type,
        cardType,
        pair
    }

    public enum NodePortMode
    {
        Connected,
        Highlighted,
        NotConnected
    }

    public struct AnimationRefViewData
    {
        public string key;
        public int animationIndex;
        public int sourcePosition;
        public int targetPosition;
    }

    public struct BuffExistLimitInfo
    {
        public string header;
        public int eventIndex;
        public int count;
    }

    /// <summary>
    /// value is typed object, so a number or bool stored in it is boxed and must be cast back to
    /// its real type when read.
    /// </summary>
    public struct BuffModifierInfo
    {
        public int propertyTypeIndex;
        public bool isCustomProperty;
        public string customPropertyName;
        public string[] modifyTypes;
        public int modifyTypeIndex;
        public ActionNodeValueType valueType;
        public object value;
    }

    public struct CardBuffListItemViewData
    {
        public Sprite sprite;
        public string name;
        public string desc;
    }

    /// <summary>
    /// Same three members in the same order as UICardType, so both enums give Servant 0, Spell 1
    /// and Item 2 and a cast between them keeps the name.
    /// </summary>
    public enum CardFaceType
    {
        Servant,
        Spell,
        Item
    }

    public struct CardGemSlotGroupViewData
    {
        public CardGemSlotViewData[] slotsViewData;
    }

    public struct CardGemSlotViewData
    {
        public Sprite frameSprite;
        public CardGemViewData gemViewData;
    }

    /// <summary>
    /// A struct implementing ICardSelectSource; stored or passed through that interface it is
    /// boxed, so changes to the box do not reach the original copy.
    /// </summary>
    public struct CardSelectSourceCustomProperty : ICardSelectSource
    {
        public string propName;
        public int[] propIndexes;
    }

    public struct CharacterViewData
    {
        public string name;
        public Sprite image;
    }

    public struct ColorModifyViewData
    {
        public Color color;
    }

    /// <summary>
    /// isWarning and isError are separate flags, so both can be set at once; mode uses the Mode
    /// type nested in DeckListItem.
    /// </summary>
    public struct DeckListItemViewData
    {
        public string name;
        public Sprite image;
        public bool isWarning;
        public bool isError;
        public bool hasPrivatePools;
        public bool isWaiting;
        public DeckListItem.Mode mode;
        public bool banned;
        public bool selected;
        public bool canEditName;
        public string buttonText;
    }

    public struct LoginInfo
    {
        public string username;
        public string password;
        public string captcha;
        public bool rememberUsername;
    }

    public struct RecoverInfo
    {
        public string email;
    }

    public struct RegisterInfo
    {
        public string username;
        public string password;
        public string repeatPassword;
        public string email;
        public string nickName;
        public string invite;
        public string captcha;
    }

    public struct RegisterViaSteamInfo
    {
        public string nickName;
        public string email;
    }

    public struct RoomItemViewData
    {
        public string roomName;
        public bool canJoin;
        public bool locked;
        public bool homebrew;
    }

    public enum RoomMode
    {
        Local,
        Lan,
        Server
    }

    /// <summary>
    /// Each ...Editable flag pairs with the setting of the same name; initReplaceTime and turnTime
    /// are held as strings, not numbers.
    /// </summary>
    public struct RoomOptionsViewData
    {
        public string roomName;
        public string password;
        public string seed;
        public bool shuffle;
        public bool homebrew;
        public string initReplaceTime;
        public string turnTime;
        public bool disableRandomPlayerOrder;
        public bool roomNameEditable;
        public bool passwordEditable;
        public bool seedEditable;
        public bool shuffleEditable;
        public bool initReplaceTimeEditable;
        public bool turnTimeEditable;
        public bool disableRandomPlayerOrderEditable;
    }

    public struct RoomPlayerItemViewData
    {
        public string name;
        public string characterName;
        public PlayerLoadState loadState;
        public bool isReady;
        public bool canSetDeck;
        public bool canViewDeck;
        public bool canRemove;
        public bool isAI;
    }

    public enum UICardType
    {
        Servant,
        Spell,
        Item
    }

    /// <summary>
    /// cost, attack and life are strings, not numbers, and each has its own PropertyNumberColor
    /// field.
    /// </summary>
    public struct UICardViewData
    {
        public UICardType type;
        public bool isFaceUp;
        public bool costVisible;
        public string cost;
        public string attack;
        public string life;
        public Game.BattleTable.PropertyNumberColor costColor;
        public Game.BattleTable.PropertyNumberColor attackColor;
        public Game.BattleTable.PropertyNumberColor lifeColor;
        public string tag;
        public string name;
        public string subname;
        public string desc;
    }

    /// <summary>
    /// Values are single bits, so they combine with bitwise OR: Event | Animation is 3, and
    /// SourcePosition | TargetPosition is 4 + 8 = 12; None (0) sets no bit.
    /// </summary>
    [Flags]
    public enum VFXDialogHideFlags
    {
        None = 0,
        Event = 1,
        Animation = 2,
        SourcePosition = 4,
        TargetPosition = 8,
        SourcePositionVarName = 0x10,
        TargetPositionVarName = 0x20,
        BlockSameTime = 0x40
    }

    public struct VFXPreviewData
    {
        public Game.Animations.AnimationDefine animDefine;
        public Game.Animations.ColorModifyData[] colorModifies;
        public int sourcePosition;
        public int targetPosition;
    }

    public enum ValueInputFieldButton
    {
        EditButton,
        CardButton,
        CardEditButton,
        BuffEditButton,
        CardPoolButton
    }

    public struct VisualEffectDialogInfo
    {
        public int eventIndex;
        public int animIndex;
        public int sourcePosition;
        public int targetPosition;
        public string sourcePositionVarName;
        public string targetPositionVarName;
        public float blockSameTime;
    }


    /// <summary>
    /// Holds the same seven fields as VisualEffectDialogInfo plus hideFlags.
    /// </summary>
    public struct VisualEffectDialogViewData
    {
        public int eventIndex;
        public int animIndex;
        public int sourcePosition;
        public int targetPosition;
        public string sourcePositionVarName;
        public string targetPositionVarName;
        public float blockSameTime;
        public VFXDialogHideFlags hideFlags;
    }

    /// <summary>
    /// Int constants 0 to 5 rather than an enum, so they fit int fields such as sourcePosition and
    /// targetPosition without a cast.
    /// </summary>
    public static class VisualEffectPosition
    {
        public const int SELF_MASTER = 0;
        public const int ENEMY_MASTER = 1;
        public const int THIS_CARD = 2;
        public const int TARGET_CARD = 3;
        public const int TEMP_VAR = 4;
        public const int EVENT_VAR = 5;
    }


    public enum WaitingTask
    {
        UserAccount,
        CardEditor,
        Build,
        Editor,
        LoadWorkshop,
        Battle,
        Room
    }

    /// <summary>
    /// Embeds a full UICardViewData, so copying this struct copies the card data too; sounds is an
    /// array, so only its reference is copied.
    /// </summary>
    public struct WorkshopCardDetailsViewData
    {
        public UICardViewData card;
        public Sprite cardImage;
        public string creator;
        public string cardPoolName;
        public string characterName;
        public Sprite characterIcon;
        public string flavor;
        public string positiveRating;
        public string negativeRating;
        public string[] sounds;
    }

    /// <summary>
    /// Every field is a string, including creationTime, cardCount and the ratings, so values arrive
    /// here already as text.
    /// </summary>
    public struct WorkshopCardPoolDetailsViewData
    {
        public string creator;
        public string creationTime;
        public string cardCount;
        public string description;
        public string version;
        public string dependencies;
        public string positiveRating;
        public string negativeRating;
    }

    /// <summary>
    /// Its first six fields match DeckListItemViewData by name and type; it adds numberVisible,
    /// number, rating and author.
    /// </summary>
    public struct WorkshopCardPoolItemViewData
    {
        public string name;
        public Sprite image;
        public bool isWarning;
        public bool isError;
        public bool hasPrivatePools;
        public bool isWaiting;
        public bool numberVisible;
        public int number;
        public int rating;
        public string author;
    }

    public struct WorkshopCommentViewData
    {
        public string userName;
        public string comment;
        public string time;
        public int rating;
    }
}
