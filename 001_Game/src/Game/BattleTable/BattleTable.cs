/*
 * Hands the battle scene's parts to other code as typed properties and converts positions, scales
 * and distances between world space and table space. Each property returns its serialized field
 * when that is set; otherwise it looks up a fixed child name with transform.Find and caches what
 * it finds, so a reference set in the inspector takes priority over the lookup. Awake hooks the
 * background's pointer-down event to onClickNoWhere, and update only asks the two hands, the two
 * fields and the two head-slot rows to align. Each conversion reads the table transform when it is
 * called, so it follows any move, turn or scale of the table object.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.BattleTable
{
    /// <summary>
    /// The battle table scene object. Each part is a child named like its property (less a
    /// "Transform" suffix), bound on first use, so the manager can read them in its own Awake. Table
    /// space is the space the manager places cards in: the local space of the table object. Raises
    /// onClickNoWhere when the pointer goes down on the table's background child.
    /// </summary>
    public class BattleTable : MonoBehaviour
    {
        /// <summary>
        /// Any serialized field below may be left empty in the inspector, and its property fills it
        /// on first read. Unity's overloaded == also treats a destroyed object as null, so a
        /// destroyed part is looked up again on the next read.
        /// </summary>
        [SerializeField]
        private Camera _camera;

        [SerializeField]
        private TurnEndButton _turnEndButton;

        [SerializeField]
        private Master _selfMaster;

        [SerializeField]
        private Master _enemyMaster;

        [SerializeField]
        private Skill _selfSkill;

        [SerializeField]
        private Skill _enemySkill;

        [SerializeField]
        private Item _selfItem;

        [SerializeField]
        private Item _enemyItem;

        [SerializeField]
        private Field _selfField;

        [SerializeField]
        private Field _enemyField;

        [SerializeField]
        private HandList _selfHandList;

        [SerializeField]
        private HandList _enemyHandList;

        [SerializeField]
        private Gem _selfGem;

        [SerializeField]
        private Gem _enemyGem;

        [SerializeField]
        private Deck _selfDeck;

        [SerializeField]
        private Deck _enemyDeck;

        /// <summary>
        /// Graves use the Deck component like the decks do, but they are found under their own
        /// child names, SelfGrave and EnemyGrave.
        /// </summary>
        [SerializeField]
        private Deck _selfGrave;

        [SerializeField]
        private Deck _enemyGrave;

        [SerializeField]
        private DiscoverDialog _discover;

        [SerializeField]
        private Fatigue _fatigue;

        [SerializeField]
        private AttackArrow _attackArrowImage;

        [SerializeField]
        private LightFactor _mulliganLightFactor;

        [SerializeField]
        private Transform _centerDisplayTransform;

        [SerializeField]
        private Transform _leftDisplayTransform;

        [SerializeField]
        private Transform _rightDisplayTransform;

        [SerializeField]
        private Transform _allFieldAreaTransform;

        [SerializeField]
        private Transform _selfFieldAreaTransform;

        [SerializeField]
        private Transform _enemyFieldAreaTransform;

        [SerializeField]
        private Transform _deadCardAnchorsTransform;

        [SerializeField]
        private Transform _invokeDisplayParent;

        [SerializeField]
        private Transform _displayerCardsParent;

        [SerializeField]
        private Transform _effectsParent;

        [SerializeField]
        private GameObject _cardTemplate;

        [SerializeField]
        private GameObject _selectionTargetTemplate;

        /// <summary>
        /// Unlike the other fields, this one is always overwritten in Awake by the lookup there, so
        /// an inspector value for it does not last.
        /// </summary>
        [SerializeField]
        private TableBackground _background;

        /// <summary>
        /// Raised only from the background's pointer-down handler, with this table as sender and
        /// the pointer data Unity passed in.
        /// </summary>
        public event Action<BattleTable, PointerEventData> onClickNoWhere;

        private void Awake()
        {
            // Awake looks the child up without first checking the field. If no child named
            // Background exists, Find returns null and GetComponent throws a
            // NullReferenceException, so Awake stops before it subscribes.
            _background = transform.Find("Background").GetComponent<TableBackground>();
            // Once subscribed, every pointer-down on the background becomes an onClickNoWhere
            // raise.
            _background.onPointerDown += onBackgroundPointerDownCallback;
        }

        public Camera Camera
        {
            get
            {
                // Every component property follows this pattern. Find with a plain name searches
                // only direct children of this transform, and a missing child makes Find return
                // null, so GetComponent then throws. A child without the component returns null,
                // and the lookup is tried again on each read.
                if (_camera == null)
                    _camera = transform.Find("Camera").GetComponent<Camera>();
                return _camera;
            }
        }

        public TurnEndButton TurnEndButton
        {
            get
            {
                if (_turnEndButton == null)
                    _turnEndButton = transform.Find("TurnEndButton").GetComponent<TurnEndButton>();
                return _turnEndButton;
            }
        }

        public Master SelfMaster
        {
            get
            {
                if (_selfMaster == null)
                    _selfMaster = transform.Find("SelfMaster").GetComponent<Master>();
                return _selfMaster;
            }
        }

        public Master EnemyMaster
        {
            get
            {
                if (_enemyMaster == null)
                    _enemyMaster = transform.Find("EnemyMaster").GetComponent<Master>();
                return _enemyMaster;
            }
        }

        public Skill SelfSkill
        {
            get
            {
                if (_selfSkill == null)
                    _selfSkill = transform.Find("SelfSkill").GetComponent<Skill>();
                return _selfSkill;
            }
        }

        public Skill EnemySkill
        {
            get
            {
                if (_enemySkill == null)
                    _enemySkill = transform.Find("EnemySkill").GetComponent<Skill>();
                return _enemySkill;
            }
        }

        public Item SelfItem
        {
            get
            {
                if (_selfItem == null)
                    _selfItem = transform.Find("SelfItem").GetComponent<Item>();
                return _selfItem;
            }
        }

        public Item EnemyItem
        {
            get
            {
                if (_enemyItem == null)
                    _enemyItem = transform.Find("EnemyItem").GetComponent<Item>();
                return _enemyItem;
            }
        }

        public Field SelfField
        {
            get
            {
                if (_selfField == null)
                    _selfField = transform.Find("SelfField").GetComponent<Field>();
                return _selfField;
            }
        }

        public Field EnemyField
        {
            get
            {
                if (_enemyField == null)
                    _enemyField = transform.Find("EnemyField").GetComponent<Field>();
                return _enemyField;
            }
        }

        public HandList SelfHandList
        {
            get
            {
                if (_selfHandList == null)
                    _selfHandList = transform.Find("SelfHandList").GetComponent<HandList>();
                return _selfHandList;
            }
        }

        public HandList EnemyHandList
        {
            get
            {
                if (_enemyHandList == null)
                    _enemyHandList = transform.Find("EnemyHandList").GetComponent<HandList>();
                return _enemyHandList;
            }
        }

        public Gem SelfGem
        {
            get
            {
                if (_selfGem == null)
                    _selfGem = transform.Find("SelfGem").GetComponent<Gem>();
                return _selfGem;
            }
        }

        public Gem EnemyGem
        {
            get
            {
                if (_enemyGem == null)
                    _enemyGem = transform.Find("EnemyGem").GetComponent<Gem>();
                return _enemyGem;
            }
        }

        public Deck SelfDeck
        {
            get
            {
                if (_selfDeck == null)
                    _selfDeck = transform.Find("SelfDeck").GetComponent<Deck>();
                return _selfDeck;
            }
        }

        public Deck EnemyDeck
        {
            get
            {
                if (_enemyDeck == null)
                    _enemyDeck = transform.Find("EnemyDeck").GetComponent<Deck>();
                return _enemyDeck;
            }
        }

        public Deck SelfGrave
        {
            get
            {
                if (_selfGrave == null)
                    _selfGrave = transform.Find("SelfGrave").GetComponent<Deck>();
                return _selfGrave;
            }
        }

        public Deck EnemyGrave
        {
            get
            {
                if (_enemyGrave == null)
                    _enemyGrave = transform.Find("EnemyGrave").GetComponent<Deck>();
                return _enemyGrave;
            }
        }

        public DiscoverDialog Discover
        {
            get
            {
                if (_discover == null)
                    _discover = transform.Find("Discover").GetComponent<DiscoverDialog>();
                return _discover;
            }
        }

        public Fatigue Fatigue
        {
            get
            {
                if (_fatigue == null)
                    _fatigue = transform.Find("Fatigue").GetComponent<Fatigue>();
                return _fatigue;
            }
        }

        public AttackArrow AttackArrowImage
        {
            get
            {
                if (_attackArrowImage == null)
                    _attackArrowImage = transform.Find("AttackArrowImage").GetComponent<AttackArrow>();
                return _attackArrowImage;
            }
        }

        public LightFactor MulliganLightFactor
        {
            get
            {
                if (_mulliganLightFactor == null)
                    _mulliganLightFactor = transform.Find("MulliganLightFactor").GetComponent<LightFactor>();
                return _mulliganLightFactor;
            }
        }

        public Transform CenterDisplayTransform
        {
            get
            {
                // Transform properties keep the Find result itself. A missing child therefore
                // gives null without throwing, and the lookup repeats on every read until the
                // child exists.
                if (_centerDisplayTransform == null)
                    _centerDisplayTransform = transform.Find("CenterDisplay");
                return _centerDisplayTransform;
            }
        }

        public Transform LeftDisplayTransform
        {
            get
            {
                if (_leftDisplayTransform == null)
                    _leftDisplayTransform = transform.Find("LeftDisplay");
                return _leftDisplayTransform;
            }
        }

        public Transform RightDisplayTransform
        {
            get
            {
                if (_rightDisplayTransform == null)
                    _rightDisplayTransform = transform.Find("RightDisplay");
                return _rightDisplayTransform;
            }
        }

        public Transform AllFieldAreaTransform
        {
            get
            {
                if (_allFieldAreaTransform == null)
                    _allFieldAreaTransform = transform.Find("AllFieldArea");
                return _allFieldAreaTransform;
            }
        }

        public Transform SelfFieldAreaTransform
        {
            get
            {
                if (_selfFieldAreaTransform == null)
                    _selfFieldAreaTransform = transform.Find("SelfFieldArea");
                return _selfFieldAreaTransform;
            }
        }

        public Transform EnemyFieldAreaTransform
        {
            get
            {
                if (_enemyFieldAreaTransform == null)
                    _enemyFieldAreaTransform = transform.Find("EnemyFieldArea");
                return _enemyFieldAreaTransform;
            }
        }

        public Transform DeadCardAnchorsTransform
        {
            get
            {
                if (_deadCardAnchorsTransform == null)
                    _deadCardAnchorsTransform = transform.Find("DeadCardAnchors");
                return _deadCardAnchorsTransform;
            }
        }

        public Transform InvokeDisplayParent
        {
            get
            {
                if (_invokeDisplayParent == null)
                    _invokeDisplayParent = transform.Find("InvokeDisplayParent");
                return _invokeDisplayParent;
            }
        }

        public Transform DisplayerCardsParent
        {
            get
            {
                if (_displayerCardsParent == null)
                    _displayerCardsParent = transform.Find("DisplayerCardsParent");
                return _displayerCardsParent;
            }
        }

        public Transform EffectsParent
        {
            get
            {
                if (_effectsParent == null)
                    _effectsParent = transform.Find("EffectsParent");
                return _effectsParent;
            }
        }

        public GameObject CardTemplate
        {
            get
            {
                // The templates are taken as the found child's GameObject. A missing child throws
                // here, because .gameObject is read from a null Transform.
                if (_cardTemplate == null)
                    _cardTemplate = transform.Find("CardTemplate").gameObject;
                return _cardTemplate;
            }
        }

        public GameObject SelectionTargetTemplate
        {
            get
            {
                if (_selectionTargetTemplate == null)
                    _selectionTargetTemplate = transform.Find("SelectionTargetTemplate").gameObject;
                return _selectionTargetTemplate;
            }
        }

        /// <summary>
        /// Advances the table's own views by deltaTime: the hands, fields and head slots put their
        /// cards in place.
        /// </summary>
        public void update(float deltaTime)
        {
            // Six views are aligned in a fixed order: both hands, then both fields, then both
            // masters' head slots. Each align call works on its own container's cards.
            SelfHandList.align();
            EnemyHandList.align();
            SelfField.align();
            EnemyField.align();
            SelfMaster.HeadSlots.align();
            EnemyMaster.HeadSlots.align();
        }

        public Vector3 WorldToTablePosition(Vector3 worldPos)
        {
            // InverseTransformPoint undoes the position, rotation and scale of this transform and
            // all its parents. For example, with no rotation, a table at world (0,0,10) with lossy
            // scale 2 maps world (4,0,10) to table (2,0,0).
            return transform.InverseTransformPoint(worldPos);
        }

        public Vector3 WorldToTableScale(Vector3 worldScale)
        {
            // Divides axis by axis by the world (lossy) scale. With lossyScale (2,2,2), a world
            // scale of (1,4,1) becomes (0.5,2,0.5). A zero scale axis produces infinity or NaN in
            // the float division.
            Vector3 scale = transform.lossyScale;
            return new Vector3(worldScale.x / scale.x, worldScale.y / scale.y, worldScale.z / scale.z);
        }

        public float WorldToTableDistance(float worldDis)
        {
            // Only lossyScale.x is used, so the result matches every direction only when the table
            // is scaled evenly on all axes. With x = 2, a world distance of 3 becomes 1.5.
            return worldDis / transform.lossyScale.x;
        }

        public Vector3 TableToWorldPosition(Vector3 tablePos)
        {
            // Reverses WorldToTablePosition, so a round trip returns the starting point up to
            // float rounding. AttackArrow.connect uses this to place its ends.
            return transform.TransformPoint(tablePos);
        }

        public Vector3 TableToWorldScale(Vector3 tableScale)
        {
            // Vector3.Scale multiplies axis by axis, reversing WorldToTableScale. With lossyScale
            // (2,2,2), a table scale of (0.5,2,0.5) gives (1,4,1).
            return Vector3.Scale(tableScale, transform.lossyScale);
        }

        public float TableToWorldDistance(float tableDis)
        {
            // Uses the same x-axis-only rule as WorldToTableDistance. With lossyScale.x = 2, a
            // table distance of 1.5 gives 3.
            return tableDis * transform.lossyScale.x;
        }

        private void onBackgroundPointerDownCallback(PointerEventData eventData)
        {
            // The null-conditional call makes a pointer-down with no subscribers do nothing,
            // rather than throwing.
            onClickNoWhere?.Invoke(this, eventData);
        }
    }
}
