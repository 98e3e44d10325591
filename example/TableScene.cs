/*
 * Builds the battle table's object tree under a root and wires the scripts on it. build lays out
 * every part through node, which walks a slash-separated path, creates missing children and adds
 * missing components, while helpers such as unit, servant, secret, cardItem, tableCard and faces
 * stamp out subtrees that repeat. The root stays inactive while parts are made. BattleTableManager
 * is then added, and every component under the root, inactive ones included, goes through wire,
 * which fills unset serialized fields by matching descendant names. Only then is the root
 * reactivated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Controllers;
using Game;
using Game.BattleTable;
using Game.BattleTable.UI;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Deck = Game.BattleTable.Deck;
using BJSYGameCore.UI;
using Text = UnityEngine.UI.Text;

namespace Example
{
    /// <summary>
    /// Builds the battle table's objects as its scene holds them: each part a child named as the
    /// code finds it, and, as the scene's serialized data gives them, each reference of a script to
    /// the child named like the field (case aside, less a leading "_" and an "Obj"/"Trans" suffix)
    /// or else to the same object's component, and serializable class fields filled.
    /// </summary>
    public static class TableScene
    {
        public static BattleTableManager build(GameObject root)
        {
            // Keeping the root inactive holds back Unity's Awake and OnEnable on every script
            // added below until the wiring loop has filled their fields.
            root.SetActive(false);
            Transform t = node(root.transform, "Table", typeof(Game.BattleTable.BattleTable)).transform;
            node(t, "Background", typeof(TableBackground));
            Transform cam = node(t, "Camera", typeof(Camera)).transform;
            cam.position = new Vector3(0, 10, 0);
            cam.rotation = Quaternion.Euler(90, 0, 0);
            node(t, "TurnEndButton", typeof(TurnEndButton));
            node(t, "TurnEndButton/ClockRenderer", typeof(MeshRenderer));
            node(t, "TurnEndButton/ShortHandTrans");
            node(t, "TurnEndButton/LongHandTrans");
            // Both sides are laid out by one body, mirrored on z: Self uses -1 and Enemy 1, so
            // SelfMaster sits at z -4 and EnemyMaster at 4, fields at ±1.5 and hands at ±6.
            foreach (string side in new[] { "Self", "Enemy" })
            {
                float z = side == "Self" ? -1 : 1;
                Transform master = unit(t, side + "Master", typeof(Master), new Vector3(0, 0, 4 * z),
                    new[] { "AttackNumber", "LifeNumber", "ArmorNumber" }, "Shield", "Stealth", "Shackle").transform;
                text(master, "HealText");
                Transform slots = node(master, "HeadSlots", typeof(HeadSlots)).transform;
                secret(slots, "Template");
                unit(t, side + "Skill", typeof(Skill), new Vector3(2, 0, 4 * z), new[] { "CostNumber" });
                unit(t, side + "Item", typeof(Item), new Vector3(-2, 0, 4 * z), new[] { "AttackNumber", "DurabilityNumber" },
                    "Lastword", "Lethal", "LifeDrain");
                Transform field = node(t, side + "Field", typeof(Field)).transform;
                field.localPosition = new Vector3(0, 0, 1.5f * z);
                // The field's servant is left inactive as a template; wiring still reaches it,
                // because the wiring loop includes inactive objects.
                servant(field, "Template").SetActive(false);
                Transform hand = node(t, side + "HandList", typeof(HandList)).transform;
                hand.localPosition = new Vector3(0, 0, 6 * z);
                node(hand, "Blocker", typeof(MeshButton));
                Transform handItem = node(hand, "Template", typeof(HandItem), typeof(Animator)).transform;
                node(handItem, "PositionLerp", typeof(PositionLerp));
                tableCard(handItem, "Card");
                handItem.gameObject.SetActive(false);
                node(t, side + "Gem", typeof(Gem), typeof(Animator));
                // Transform.Find searches only direct children, which works here because the Gem
                // was just created directly under the table.
                text(t.Find(side + "Gem"), "Text");
                // node returns the Hover child, so Deck goes on its parent, the side's Deck
                // object, where wiring can then find Hover by name among its children.
                node(t, side + "Deck/Hover").transform.parent.gameObject.AddComponent<Deck>();
                node(t, side + "Grave/Hover").transform.parent.gameObject.AddComponent<Deck>();
            }
            Transform discover = node(t, "Discover", typeof(DiscoverDialog)).transform;
            uiText(discover, "Title");
            node(discover, "HideButton", typeof(Button));
            uiText(discover, "HideButton/Text");
            cardItem(discover, typeof(DiscoverItem));
            Transform fatigue = node(t, "Fatigue", typeof(Fatigue), typeof(Animator)).transform;
            node(fatigue, "PositionLerp", typeof(PositionLerp));
            text(fatigue, "PositionLerp/DamageText");
            node(t, "AttackArrowImage", typeof(AttackArrow));
            node(t, "MulliganLightFactor", typeof(LightFactor));
            // These are bare anchor objects with no components of their own.
            foreach (string name in new[] { "CenterDisplay", "LeftDisplay", "RightDisplay", "AllFieldArea", "SelfFieldArea", "EnemyFieldArea",
                "DeadCardAnchors", "InvokeDisplayParent", "DisplayerCardsParent", "EffectsParent" })
                node(t, name);
            tableCard(t, "CardTemplate");
            text(node(t, "SelectionTargetTemplate", typeof(SelectionTarget)).transform, "Number");

            Transform ui = node(root.transform, "UI", typeof(TableUI)).transform;
            node(ui, "CardDisplayer", typeof(CardDisplayer));
            node(ui, "CardPopUp", typeof(CardPopUpUI));
            faces(node(ui, "CardPopUp/TokenCard", typeof(UI.Card)).transform);
            node(ui, "CardPopUp/TokenCard/Back");
            node(ui, "CardPopUp/TokenCard/Center");
            node(ui, "CardPopUp/Keywords", typeof(RectTransform));
            uiText(ui, "CardPopUp/Keywords/Text");
            node(ui, "ErrorTip", typeof(TextMeshProUGUI));
            Transform result = node(ui, "GameResultDialog", typeof(GameResultDialog)).transform;
            Transform rating = node(result, "RatingDialog", typeof(CardRatingDialog)).transform;
            node(rating, "AcceptButton", typeof(Button));
            Transform ratingItem = cardItem(rating, typeof(RatingCardItem));
            node(ratingItem, "AlreadyRated");
            node(ratingItem, "UpButton/Mark").transform.parent.gameObject.AddComponent<Button>();
            node(ratingItem, "DownButton/Mark").transform.parent.gameObject.AddComponent<Button>();
            node(result, "ButtonGroup");
            node(result, "SaveReplayButton", typeof(Button));
            node(result, "QuitButton", typeof(Button));
            Transform log = node(ui, "Log", typeof(GameLogCtrl)).transform;
            // The Animation component gets an empty clip registered under the name "LogON"; the
            // clip carries no curves.
            node(log, "LogPanel", typeof(LogPanel), typeof(Animation)).GetComponent<Animation>()
                .AddClip(new AnimationClip { name = "LogON" }, "LogON");
            Transform scroll = node(log, "LogScrollView", typeof(LogScrollView), typeof(Image), typeof(ScrollRect)).transform;
            node(scroll, "Viewport", typeof(Mask));
            Transform list = node(scroll, "Viewport/LogList", typeof(LogList), typeof(VirtualListLayoutGroup)).transform;
            node(list, "CellPrefab", typeof(RectTransform));
            node(ui, "OpponentWaiting");
            Transform pile = node(ui, "PilePanel", typeof(TablePilePanel)).transform;
            uiText(pile, "Title");
            node(pile, "CloseButton", typeof(Button));
            cardItem(pile, typeof(PilePanelItem));
            Transform start = node(ui, "StartDialog", typeof(StartDialog)).transform;
            Transform mulligan = node(start, "MulliganDialog", typeof(MulliganDialog)).transform;
            node(mulligan, "Waiting");
            node(cardItem(mulligan, typeof(MulliganCardItem)), "Mark");
            cardItem(node(start, "OpponentCustomCards", typeof(CardUIList)).transform, typeof(CardUIItem));
            node(start, "AcceptButton", typeof(Button));
            uiText(node(ui, "TipBox", typeof(TipBox)).transform, "Text");
            Transform tip = node(ui, "TurnTipImage", typeof(TurnTipImage)).transform;
            node(tip, "Friendly");
            node(tip, "Enemy");
            Transform blocker = node(ui, "WaitingBlocker", typeof(WaitingBlocker)).transform;
            uiText(blocker, "Text");
            node(blocker, "ProgressBar", typeof(Slider));

            // The manager is added while the root is still inactive, so it is wired by the same
            // loop as every other script.
            BattleTableManager manager = root.AddComponent<BattleTableManager>();
            // The true argument includes inactive objects such as the templates, as well as the
            // root's own components and every Transform; wire itself drops components from other
            // assemblies.
            foreach (Component component in root.GetComponentsInChildren<Component>(true))
                wire(component);
            root.SetActive(true);
            return manager;
        }

        /// <summary>
        /// The object at path under parent, made with the given components where missing.
        /// </summary>
        static GameObject node(Transform parent, string path, params Type[] types)
        {
            // Each path segment is looked up among the current object's direct children and
            // created only if absent. A second call with the same path returns the same object, so
            // calls like "TurnEndButton/ClockRenderer" reuse the existing TurnEndButton.
            Transform t = parent;
            foreach (string part in path.Split('/'))
            {
                Transform next = t.Find(part);
                if (next == null)
                {
                    next = new GameObject(part).transform;
                    // Passing false keeps the new child's local position, rotation and scale at
                    // their defaults instead of preserving world placement.
                    next.SetParent(t, false);
                }
                t = next;
            }
            foreach (Type type in types)
            {
                // GetComponent yields null when the component is absent, which tests false.
                // Components are therefore added only when missing, and repeating a type or a node
                // call adds no duplicate.
                if (!t.gameObject.GetComponent(type))
                    t.gameObject.AddComponent(type);
            }
            return t.gameObject;
        }

        static void text(Transform parent, string path) => node(parent, path, typeof(TextMeshPro));

        static void uiText(Transform parent, string path) => node(parent, path, typeof(TextMeshProUGUI));

        /// <summary>
        /// A unit is an animated object with a PositionLerp and an Image renderer. Each name in
        /// numbers becomes a PropertyNumber child with a TextMeshPro "Text" under it, and each
        /// marker becomes a bare child.
        /// </summary>
        static GameObject unit(Transform parent, string name, Type type, Vector3 position, string[] numbers, params string[] markers)
        {
            GameObject go = node(parent, name, type, typeof(Animator));
            go.transform.localPosition = position;
            node(go.transform, "PositionLerp", typeof(PositionLerp));
            node(go.transform, "Image", typeof(MeshRenderer));
            foreach (string number in numbers)
                text(node(go.transform, number, typeof(PropertyNumber), typeof(RendererController)).transform, "Text");
            foreach (string marker in markers)
                node(go.transform, marker);
            return go;
        }

        /// <summary>
        /// A servant is a unit at the parent's origin with attack and life numbers, eight marker
        /// children and a HealText.
        /// </summary>
        static GameObject servant(Transform parent, string name)
        {
            GameObject go = unit(parent, name, typeof(Servant), Vector3.zero, new[] { "AttackNumber", "LifeNumber" },
                "Taunt", "Shield", "Stealth", "Lastword", "Lethal", "LifeDrain", "Shackle", "Sealed");
            text(go.transform, "HealText");
            return go;
        }

        /// <summary>
        /// A secret template holds its own PositionLerp, a DummyTarget and a full table card, and
        /// is left inactive.
        /// </summary>
        static void secret(Transform parent, string name)
        {
            GameObject go = node(parent, name, typeof(Secret), typeof(Animator));
            node(go.transform, "PositionLerp", typeof(PositionLerp));
            node(go.transform, "DummyTarget");
            tableCard(go.transform, "Card");
            go.SetActive(false);
        }

        /// <summary>
        /// The template is always named "Template" under the list and left inactive. Its transform
        /// is returned so callers can add extra children such as Mark or AlreadyRated.
        /// </summary>
        static Transform cardItem(Transform list, Type type)
        {
            GameObject go = node(list, "Template", type);
            tableCard(go.transform, "Card");
            go.SetActive(false);
            return go.transform;
        }

        /// <summary>
        /// A table card gets five bare structural children, a PositionLerp and the three card
        /// faces.
        /// </summary>
        static void tableCard(Transform parent, string name)
        {
            Transform card = node(parent, name, typeof(TableCard), typeof(Animator)).transform;
            foreach (string part in new[] { "CardRoot", "CardBack", "CardFront", "PreheatEffectFace", "PreheatEffectBack" })
                node(card, part);
            node(card, "PositionLerp", typeof(PositionLerp));
            faces(card);
        }

        static void faces(Transform card)
        {
            Transform servant = node(card, "ServantCardFace", typeof(ServantCardFace), typeof(Animator)).transform;
            Transform spell = node(card, "SpellCardFace", typeof(SpellCardFace), typeof(Animator)).transform;
            Transform item = node(card, "ItemCardFace", typeof(ItemCardFace), typeof(Animator)).transform;
            // All three faces get the same image, four texts and three numbers, so each face
            // script can find its parts by the same names.
            foreach (Transform face in new[] { servant, spell, item })
            {
                node(face, "Mask/Image", typeof(Image));
                foreach (string textName in new[] { "DescText", "Race", "Name", "SubName" })
                    uiText(face, textName);
                foreach (string number in new[] { "AttackPropNumber", "LifePropNumber", "CostPropNumber" })
                {
                    GameObject propNumber = node(face, number, typeof(PropNumber), typeof(Animator));
                    node(propNumber.transform, "Icon", typeof(Image));
                    // Text here is UnityEngine.UI.Text through the alias above, not a TextMeshPro
                    // component.
                    node(propNumber.transform, "Text", typeof(Text));
                }
            }
        }

        /// <summary>
        /// Fills the script's serialized fields as the scene's data would: references to the child
        /// of the field's name or to the object's own component, serializable classes made.
        /// </summary>
        static void wire(object target, Transform transform = null, int depth = 0)
        {
            // The depth limit stops the recursion into newly made serializable objects after four
            // nested levels, even if a class contains its own type.
            if (depth > 4 || target == null)
                return;
            Type type = target.GetType();
            if (target is Component component)
            {
                // Components whose types come from another assembly than BattleTableManager, such
                // as Unity's or TextMeshPro's, are left untouched. Nested objects are not
                // components and arrive with a null transform.
                if (type.Assembly != typeof(BattleTableManager).Assembly)
                    return;
                transform = component.transform;
            }
            // Each class up the chain is read with DeclaredOnly, so private fields of base classes
            // are reached and no field is visited twice. The walk stops before MonoBehaviour,
            // leaving Unity's own fields alone.
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Only fields Unity would serialize as references or classes are handled:
                    // public or marked SerializeField, not readonly, not value types and not
                    // strings.
                    if (field.IsInitOnly || (!field.IsPublic && !field.IsDefined(typeof(SerializeField))) || field.FieldType.IsValueType || field.FieldType == typeof(string))
                        continue;
                    object value = field.GetValue(target);
                    Type fieldType = field.FieldType;
                    if (typeof(Object).IsAssignableFrom(fieldType))
                    {
                        // Unity's overloaded truth test treats destroyed objects as missing, so
                        // only live references already set are kept.
                        if (value is Object o && o)
                            continue;
                        // Nested serializable objects have no transform, so their object reference
                        // fields are never filled by name.
                        Object found = transform == null ? null : find(transform, field.Name, fieldType);
                        if (found)
                            field.SetValue(target, found);
                    }
                    else if (fieldType.IsArray)
                    {
                        // A null array becomes an empty array of the element type. Existing arrays
                        // are kept, and elements are never filled.
                        if (value == null)
                            field.SetValue(target, Array.CreateInstance(fieldType.GetElementType(), 0));
                    }
                    else if (value == null && !fieldType.IsAbstract && !typeof(Delegate).IsAssignableFrom(fieldType)
                        && fieldType.GetConstructor(Type.EmptyTypes) != null
                        && (fieldType.IsDefined(typeof(SerializableAttribute)) || typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(fieldType)))
                    {
                        value = Activator.CreateInstance(fieldType);
                        field.SetValue(target, value);
                        // The new object is wired in turn, so its own null arrays and serializable
                        // classes get defaults one level deeper.
                        wire(value, null, depth + 1);
                    }
                }
            }
        }

        static Object find(Transform transform, string fieldName, Type type)
        {
            // For example, "_shortHandTrans" becomes "shortHandTrans", and the candidate names are
            // that and "shortHand". The child "ShortHandTrans" then matches the first candidate,
            // case aside.
            string name = fieldName.TrimStart('_');
            var names = new List<string> { name };
            foreach (string suffix in new[] { "Obj", "Trans", "Transform" })
            {
                // "Transform" cannot also match "Trans", since a name ending in "Transform" ends
                // in "form". At most one shorter candidate is added besides the trimmed name.
                if (name.EndsWith(suffix))
                    names.Add(name.Substring(0, name.Length - suffix.Length));
            }
            // The search is breadth-first, so the shallowest child matching any candidate wins,
            // with earlier siblings before later ones.
            Transform child = descendants(transform).FirstOrDefault(c => names.Any(n => string.Equals(c.name, n, StringComparison.OrdinalIgnoreCase)));
            // GameObject and Transform fields take the matched child directly; other types take
            // that type's component on the child, which may be absent.
            Object found = child == null ? null : type == typeof(GameObject) ? child.gameObject : type == typeof(Transform) ? child : child.GetComponent(type);
            // If no child supplied the component, the object's own component of that type is used.
            // For example, an Animator field with no child of its name gets the object's Animator.
            if (!found && typeof(Component).IsAssignableFrom(type))
                found = transform.GetComponent(type);
            return found;
        }

        /// <summary>
        /// The traversal is lazy and breadth-first, and excludes the starting transform itself.
        /// </summary>
        static IEnumerable<Transform> descendants(Transform transform)
        {
            var queue = new Queue<Transform>();
            queue.Enqueue(transform);
            while (queue.Count > 0)
            {
                // Enumerating a Transform yields its direct children.
                foreach (Transform child in queue.Dequeue())
                {
                    yield return child;
                    queue.Enqueue(child);
                }
            }
        }
    }
}
