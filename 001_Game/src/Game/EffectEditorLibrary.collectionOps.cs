/*
 * Static helpers exposed as action-graph nodes for an effect editor, covering two areas: reading
 * facts from a card snapshot and working on untyped object arrays. Snapshot readers check for a
 * null snapshot and then return null, false, zero or an empty array; otherwise they pass the call
 * to THHCard or read the snapshot directly. Array operations either treat a null array as empty or
 * return it unchanged, and most of them compare elements with
 * GraphTypeHelper.graphEqualityComparer. The filter, sort, dedupe and foreach nodes evaluate a
 * sub-graph once per item. For each item they enter a flow scope, write the item to the node's
 * "element" output port, evaluate, read the result and exit the scope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using TouhouHeartstone;
using UnityEngine;

namespace Game
{
    public static partial class EffectEditorLibrary
    {
        /// <summary>
        /// 通过卡牌快照获取卡牌，如卡牌无效则返回Null
        /// </summary>
        [ObsoletedKeyMethod(104001, "卡牌快照", "获取卡牌快照对应卡牌")]
        [return: ActionNodeParam("卡牌")]
        public static Card getCardOfCardSnapshot([ActionNodeParam("卡牌快照")] CardSnapshot card)
        {
            // A null snapshot gives null, so graphs downstream must handle a missing card.
            if (card == null) return null;
            return card.card;
        }

        /// <summary>
        /// 通过卡牌快照获取卡牌定义
        /// </summary>
        [ObsoletedKeyMethod(104002, "卡牌快照", "获取卡牌快照卡牌定义")]
        [return: ActionNodeParam("卡牌定义")]
        public static CardDefine getCardDefineOfCardSnapshot([ActionNodeParam("卡牌快照")] CardSnapshot card)
        {
            if (card == null) return null;
            return card.define;
        }

        /// <summary>
        /// 判断卡片类型是否符合预期，过时功能，新版用卡牌类型进行判断
        /// </summary>
        [ObsoletedKeyMethod(104003, "卡牌快照", "卡牌快照类型判断")]
        [System.Obsolete]
        [return: ActionNodeParam("真值")]
        public static bool IsTypeOfCardSnapshotObsolete([ActionNodeParam("卡牌快照")] CardSnapshot card, [ActionNodeParam("卡牌类型", true)] CardDefineSelect select) {
            if (card == null) return false;
            // Item shares its branch with default, so any value not listed above is also tested
            // with isItem.
            switch (select) {
            case CardDefineSelect.Spell:
                return THHCard.isSpell(card);
            case CardDefineSelect.Servant:
                return THHCard.isServant(card);
            case CardDefineSelect.Master:
                return THHCard.isMaster(card);
            case CardDefineSelect.Skill:
                return THHCard.isSkill(card);
            case CardDefineSelect.Item:
            default:
                return THHCard.isItem(card);
            }
        }

        /// <summary>
        /// Compares the snapshot's define type with the selected CardType's value. It returns false
        /// when either argument is null, so an unset type port never matches.
        /// </summary>
        [ObsoletedKeyMethod(104017, "卡牌快照", "卡牌快照类型判断")]
        [return: ActionNodeParam("真值")]
        public static bool IsTypeOfCardSnapshot([ActionNodeParam("卡牌快照")] CardSnapshot card, [ActionNodeParam("卡牌类型")] CardType type) {
            // Both null checks run before card.define is read, so a missing input gives false
            // instead of a dereference.
            if (card == null || type == null) return false;
            return card.define.type == type.value;
        }

        /// <summary>
        /// 卡牌是否有关键词
        /// </summary>
        [ObsoletedKeyMethod(104004, "卡牌快照", "卡牌快照关键词判断")]
        [return: ActionNodeParam("真值")]
        public static bool CardSnapshotHasKeywords(CardEngine game, [ActionNodeParam("卡牌快照")] CardSnapshot card, [ActionNodeParam("关键词")] KeywordName select) {
            // The keyword test needs the game as well as the snapshot, so the engine is passed
            // through to THHCard.
            if (card == null) return false;
            return THHCard.hasKeyword(card, game, select);
        }

        [THHActionMethod(104018, "卡牌快照", "卡牌快照拥有标签")]
        [return: ActionNodeParam("值")]
        public static bool cardSnapshotHasTag(CardEngine game, [ActionNodeParam("卡牌快照")] CardSnapshot card, [ActionNodeParam("标签")] CardTagName tag) {
            // A null tag returns false without calling THHCard.
            if (card == null || tag == null) return false;
            return THHCard.hasTag(card, game, tag);
        }

        [THHActionMethod(104019, "卡牌快照", "获取卡牌快照标签列表")]
        [return: ActionNodeParam("标签列表")]
        public static string[] getCardSnapshotTagList(CardEngine game, [ActionNodeParam("卡牌快照")] CardSnapshot card) {
            // Returns an empty array, not null, so count and contains nodes fed by this output
            // read it as zero elements.
            if (card == null) return Array.Empty<string>();
            return THHCard.getTags(card, game);
        }

        /// <summary>
        /// 获取卡牌属性
        /// </summary>
        [ObsoletedKeyMethod(104005, "卡牌快照", "获取卡牌快照属性")]
        [return: ActionNodeParam("值")]
        public static object getCardSnapshotProp(CardEngine game, [ActionNodeParam("卡牌快照")] CardSnapshot card, [ActionNodeParam("属性名称")] string propName)
        {
            // The null-conditional call yields null for a missing snapshot instead of throwing.
            return card?.getProp(game, propName);
        }

        /// <summary>
        /// 获取卡牌花费
        /// </summary>
        [ObsoletedKeyMethod(104006, "卡牌快照", "获取卡牌快照花费")]
        [return: ActionNodeParam("值")]
        public static int getCardSnapshotCost(CardEngine game, [ActionNodeParam("卡牌快照")] CardSnapshot card)
        {
            // Returns 0 for a missing snapshot, which graphs cannot tell apart from a real cost of
            // 0.
            if (card == null) return 0;
            return THHCard.getCost(card, game);
        }

        [ObsoletedKeyMethod(104007, "卡牌快照", "获取卡牌快照攻击力")]
        [return: ActionNodeParam("值")]
        public static int getCardSnapshotAttack(CardEngine game, [ActionNodeParam("卡牌快照")] CardSnapshot card)
        {
            if (card == null) return 0;
            return THHCard.getAttack(card, game);
        }

        [ObsoletedKeyMethod(104008, "卡牌快照", "获取卡牌快照最大生命值")]
        [return: ActionNodeParam("值")]
        public static int getCardSnapshotMaxLife(CardEngine game, [ActionNodeParam("卡牌快照")] CardSnapshot card)
        {
            if (card == null) return 0;
            return THHCard.getLife(card, game);
        }

        [ObsoletedKeyMethod(104009, "卡牌快照", "获取卡牌快照当前生命值")]
        [return: ActionNodeParam("值")]
        public static int getCardSnapshotLife(CardEngine game, [ActionNodeParam("卡牌快照")] CardSnapshot card)
        {
            // Current life comes from getCurrentLife and maximum life from getLife, so these two
            // readers can return different values for the same snapshot.
            if (card == null) return 0;
            return THHCard.getCurrentLife(card, game);
        }

        [ObsoletedKeyMethod(104010, "卡牌快照", "获取卡牌快照拥有者")]
        [return: ActionNodeParam("玩家")]
        public static Player getCardSnapshotOwner([ActionNodeParam("卡牌快照")] CardSnapshot card)
        {
            // Needs no game argument because it reads the owner stored on the snapshot.
            return card?.owner;
        }

        [ObsoletedKeyMethod(104011, "卡牌快照", "获取卡牌快照护甲值")]
        [return: ActionNodeParam("值")]
        public static int getCardSnapshotArmor(CardEngine game, [ActionNodeParam("卡牌快照")] CardSnapshot card)
        {
            if (card == null) return 0;
            return THHCard.getArmor(card, game);
        }

        [ObsoletedKeyMethod(104012, "卡牌快照", "卡牌快照是否已蓄力")]
        [return: ActionNodeParam("已蓄力")]
        public static bool isCardSnapshotCharged(CardEngine game, [ActionNodeParam("卡牌快照")] CardSnapshot card)
        {
            if (card == null) return false;
            return THHCard.isCharged(card, game);
        }

        [ObsoletedKeyMethod(104013, "卡牌快照", "获取卡牌快照蓄力层数")]
        [return: ActionNodeParam("蓄力层数")]
        public static int getCardSnapshotChargedLevel(CardEngine game, [ActionNodeParam("卡牌快照")] CardSnapshot card)
        {
            if (card == null) return 0;
            return THHCard.getChargedLevel(card, game);
        }

        [ObsoletedKeyMethod(104014, "卡牌快照", "卡牌快照具有宣言")]
        [return: ActionNodeParam("真值")]
        public static bool cardSnapshotHasBattlecry(CardEngine game, [ActionNodeParam("卡牌快照")] CardSnapshot card)
        {
            if (card == null) return false;
            return THHCard.hasBattlecry(card, game);
        }

        [ObsoletedKeyMethod(104015, "卡牌快照", "卡牌快照具有遗言")]
        [return: ActionNodeParam("真值")]
        public static bool cardSnapshotHasDeathrattle(CardEngine game, [ActionNodeParam("卡牌快照")] CardSnapshot card)
        {
            if (card == null) return false;
            return THHCard.hasDeathRattle(card, game);
        }

        [THHActionMethod(104016, "卡牌", "卡牌快照是否是陷阱")]
        [return: ActionNodeParam("值")]
        public static bool cardSnapshotIsTrap(CardEngine game, [ActionNodeParam("卡牌快照")] CardSnapshot cardSnapshot)
        {
            // Follows the same null guard as the other snapshot readers before asking THHCard.
            if (cardSnapshot == null) return false;
            return THHCard.isTrap(cardSnapshot, game);
        }



        /// <summary>
        /// 创建一个集合
        /// </summary>
        [ObsoletedKeyMethod(111001, "集合运算", "创建集合")]
        [return: ActionNodeParam("集合")]
        public static System.Array createArray([ActionNodeParam("元素", show4Dots: true)] object[] elements)
        {
            // Returns the same array instance that was passed in, not a copy. A null input becomes
            // an empty array.
            if (elements == null) return Array.Empty<object>();
            return elements;
        }

        /// <summary>
        /// 为集合添加
        /// </summary>
        [ObsoletedKeyMethod(111002, "集合运算", "向集合添加元素")]
        [return: ActionNodeParam("集合")]
        public static System.Array addElementToArray([ActionNodeParam("集合")] object[] array, [ActionNodeParam("元素", show4Dots: true)] object[] elements)
        {
            // A null base array is treated as empty, so the result holds only the new elements.
            if (array == null) array = Array.Empty<object>();
            // The result length is the base length plus the element count, with null elements
            // counting as 0. Example: base of 2 and 3 elements gives length 5; the base fills
            // slots 0 to 1 and the elements fill slots 2 to 4.
            var newArray = new object[array.Length + (elements?.Length ?? 0)];
            Array.Copy(array, 0, newArray, 0, array.Length);
            // With no elements, the result is a copy of the base array, never the base array
            // itself.
            if (elements == null) return newArray;
            Array.Copy(elements, 0, newArray, array.Length, elements.Length);
            return newArray;
        }


        [ObsoleteAttribute]
        [THHActionMethod(111003, "集合运算", "筛选（过时）", new string[] { "筛选" })]
        [return: ActionNodeParam("匹配的集合")]
        public static async Task<object[]> where(CardEngine game, Flow flow, ActionNode node,
            [ActionNodeParam("集合")] object[] array, [ActionNodeParam("条件")] ControlInput condition,
            [ActionNodeParam("元素", noInput:true)] object element)
        {
            // A null array yields null, and a missing condition returns the input unfiltered.
            if (array == null) return null;
            if (condition == null) return array;

            var elementPort = node.getOutputPort<ValueOutput>("element");
            List<object> results = new List<object>();
            foreach (var item in array)
            {
                // Each item gets its own scope, so the element value and anything the condition
                // writes are tied to that one evaluation.
                var scope = flow.EnterScope();
                flow.setValue(elementPort, item);
                {
                    await game.runActions(flow, condition);
                }
                // The verdict is read from the first ValueOutput port of the condition's node, as
                // a bool. It is read before ExitScope, while this item's scope is still open.
                var pass = flow.getValue<bool>(condition.node.getOutputPorts<ValueOutput>().FirstOrDefault());
                flow.ExitScope();
                if (pass)
                {
                    results.Add(item);
                }
            }
            // Only items whose condition read true are kept, in their original order.
            return results.ToArray();
        }

        [ObsoletedKeyMethod(111004, "集合运算", "获取元素数量")]
        [return: ActionNodeParam("数量")]
        public static int getCount([ActionNodeParam("集合")] object[] collection)
        {
            if (collection == null) return 0;
            return collection.Length;
        }

        [ObsoletedKeyMethod(111005, "集合运算", "包含")]
        [return: ActionNodeParam("是否包含元素")]
        public static bool contains([ActionNodeParam("集合")] object[] collection, [ActionNodeParam("元素")] object element)
        {
            if (collection == null) return false;
            // Membership uses the graph equality comparer, not reference equality.
            return collection.Contains(element, GraphTypeHelper.graphEqualityComparer);
        }

        [ObsoleteAttribute]
        [THHActionMethod(111006, "集合运算", "排序（过时）", new string[] { "排序" })]
        [return: ActionNodeParam("集合")]
        public static System.Array orderBy(CardEngine game, Flow flow, ActionNode node,
            [ActionNodeParam("降序")] bool descending, [ActionNodeParam("集合")] object[] array,
            [ActionNodeParam("排序依据")] ControlInput condition,
            [ActionNodeParam("元素", noInput:true)] object element)
        {
            // This sort returns an empty array for a null input, whereas the filter above returns
            // null.
            if (array == null) return Array.Empty<object>();
            if (condition == null) return array;

            var elementPort = node.getOutputPort<ValueOutput>("element");
            // The sort key is the value on the first ValueOutput port of the condition's node.
            var resultPort = condition?.node.getOutputPorts<ValueOutput>().FirstOrDefault();

            if (!descending)
            {
                // The key selector runs the condition actions synchronously by waiting on them.
                // ToArray forces the deferred OrderBy to run, so every key is computed before the
                // method returns.
                return array.OrderBy(e =>
                {
                    var scope = flow.EnterScope();
                    flow.setValue(elementPort, e);
                    {
                        game.runActions(flow, condition).Wait();
                    }
                    var result = flow.getValue(resultPort);
                    flow.ExitScope();
                    return result;
                }).ToArray();
            }
            else
            {
                // This branch is identical to the ascending one except for OrderByDescending.
                return array.OrderByDescending(e =>
                {
                    var scope = flow.EnterScope();
                    flow.setValue(elementPort, e);
                    {
                        game.runActions(flow, condition).Wait();
                    }
                    var result = flow.getValue(resultPort);
                    flow.ExitScope();
                    return result;
                }).ToArray();
            }
        }

        [ObsoletedKeyMethod(111013, "集合运算", "排序")]
        [return: ActionNodeParam("集合")]
        public static System.Array orderBy(CardEngine game, Flow flow, ActionNode node,
            [ActionNodeParam("降序")] bool descending, [ActionNodeParam("集合")] object[] array,
            [ActionNodeParam("排序依据")] NodeValueRef<object> condition,
            [ActionNodeParam("元素", noInput:true)] object element)
        {
            if (array == null) return Array.Empty<object>();
            // A missing reference or one with no output port leaves the order unchanged.
            if (condition == null || condition.outputPort == null) return array;

            var elementPort = node.getOutputPort<ValueOutput>("element");

            if (!descending)
            {
                return array.OrderBy(e =>
                {
                    var scope = flow.EnterScope();
                    {
                        flow.setValue(elementPort, e);
                    }
                    // The key is fetched by waiting on the reference's value for this flow. Unlike
                    // the older overload, no action chain is run first.
                    var result = condition.getValue(flow).Result;
                    flow.ExitScope();
                    return result;
                }).ToArray();
            }
            else
            {
                return array.OrderByDescending(e =>
                {
                    var scope = flow.EnterScope();
                    {
                        flow.setValue(elementPort, e);
                    }
                    var result = condition.getValue(flow).Result;
                    flow.ExitScope();

                    return result;
                }).ToArray();
            }
        }

        [ObsoletedKeyMethod(111007, "集合运算", "获取第X个元素")]
        [return: ActionNodeParam("元素")]
        public static object getElementByIndex([ActionNodeParam("集合")] object[] array, [ActionNodeParam("元素位置")] int index)
        {
            // Any index outside 0 to Length minus 1 returns null. Example: with 3 elements, index
            // 3 or -1 gives null.
            if (array != null && index >= 0 && index < array.Length)
            {
                return array[index];
            }
            return null;
        }

        [ObsoletedKeyMethod(211001, "集合运算", "遍历")]
        public static async Task foreachAction(CardEngine game, Flow flow, ActionNode node,
            [ActionNodeParam("集合")] object[] array, [ActionNodeParam("动作")] ControlInput action, [ActionNodeParam("元素", noInput:true)] object element)
        {
            // A null array or missing action ends the node at once, with no iterations.
            if (array == null) return;
            if (action == null) return;

            var elementPort = node.getOutputPort<ValueOutput>("element");
            foreach (var item in array)
            {
                var scope = flow.EnterScope();
                // The scope is marked as looping before the action runs. After the action, its
                // loop state is read back from the same scope.
                setScopeLooping(scope);
                {
                    flow.setValue(elementPort, item);
                    await game.runActions(flow, action);
                }
                // The state is read before ExitScope. A state of 2 stops the remaining items; any
                // other value continues to the next item.
                int result = getScopeLoopState(scope);
                flow.ExitScope();
                if (result == 2) break;
            }
        }

        [ObsoletedKeyMethod(111008, "集合运算", "获取集合中的随机元素")]
        [return: ActionNodeParam("元素")]
        public static object getRandomElement(CardEngine game, [ActionNodeParam("集合")] object[] collection)
        {
            // Null and empty inputs give null. A single element is returned directly, without
            // drawing a random number.
            if (collection == null || collection.Length == 0) return null;
            if (collection.Length == 1) return collection[0];
            // The index is drawn with game.randomInt using bounds 0 and Length minus 1.
            return collection[game.randomInt(0, collection.Length - 1)];
        }

        [ObsoletedKeyMethod(111009, "集合运算", "反转集合")]
        [return: ActionNodeParam("集合")]
        public static object[] reverseCollection([ActionNodeParam("集合")] object[] array)
        {
            if (array == null) return null;
            // Enumerable.Reverse builds a reversed copy and leaves the input array unchanged.
            return array.Reverse().ToArray();
        }

        [ObsoletedKeyMethod(111010, "集合运算", "集合去重")]
        [return: ActionNodeParam("集合")]
        public static System.Array distinct(Flow flow, ActionNode node, [ActionNodeParam("集合")] object[] array,
            [ActionNodeParam("选择的属性")] NodeValueRef<object> selector,
            [ActionNodeParam("元素", noInput:true)] object element)
        {
            if (array == null) return null;
            // Without a selector, duplicates are found by comparing whole elements with the graph
            // equality comparer.
            if (selector == null || selector.outputPort == null) return array.Distinct(GraphTypeHelper.graphEqualityComparer).ToArray();

            var elementPort = node.getOutputPort<ValueOutput>("element");
            // The comparer is built from a function that evaluates the selector for one element in
            // its own scope. Elements are therefore deduplicated by the selected value, and the
            // first of each group is kept.
            array = array.Distinct(new GraphEqualityComparer(e =>
            {
                flow.EnterScope();
                {
                    flow.setValue(elementPort, e);
                }
                var obj = selector.getValue(flow).Result;
                flow.ExitScope();
                return obj;
            })).ToArray();

            return array;
        }

        [ObsoletedKeyMethod(111011, "集合运算", "集合相减", new string[] { "Except" })]
        [return: ActionNodeParam("集合")]
        public static System.Array except([ActionNodeParam("集合")] object[] array, [ActionNodeParam("减去的集合")] object[] excepted)
        {
            // A null source yields null; a null exclusion list returns the source as it is.
            if (array == null) return null;
            if (excepted == null) return array;
            // Except also drops duplicates within the source under the graph comparer.
            return array.Except(excepted, GraphTypeHelper.graphEqualityComparer).ToArray();
        }

        [THHActionMethod(111014, "集合运算", "求和")]
        [return: ActionNodeParam("和")]
        public static int sum([ActionNodeParam("集合")] object[] array)
        {
            if (array == null) return 0;
            // OfType<int> keeps only boxed int elements and skips every other element type.
            // Example: {3, "a", 5} sums to 8.
            var ints = array.OfType<int>();
            if (ints.Count() <= 0) return 0;
            return ints.Sum();
        }

        [THHActionMethod(111015, "集合运算", "获取最小值")]
        [return: ActionNodeParam("最小值")]
        public static int min([ActionNodeParam("集合")] object[] array)
        {
            if (array == null) return 0;
            var ints = array.OfType<int>();
            // The empty check matters here because Min throws on an empty sequence. A collection
            // with no ints returns 0.
            if (ints.Count() <= 0) return 0;
            return ints.Min();
        }

        [THHActionMethod(111016, "集合运算", "获取最大值")]
        [return: ActionNodeParam("最大值")]
        public static int max([ActionNodeParam("集合")] object[] array)
        {
            if (array == null) return 0;
            var ints = array.OfType<int>();
            // Guarded for the same reason as min: Max throws on an empty sequence.
            if (ints.Count() <= 0) return 0;
            return ints.Max();
        }

        [THHActionMethod(111017, "集合运算", "获取平均值")]
        [return: ActionNodeParam("平均值")]
        public static int average([ActionNodeParam("集合")] object[] array)
        {
            if (array == null) return 0;
            var ints = array.OfType<int>();
            if (ints.Count() <= 0) return 0;
            // The double average is truncated toward zero by the cast. Example: {1, 2} averages
            // 1.5 and returns 1.
            return (int)ints.Average();
        }

        [THHActionMethod(111018, "集合运算", "集合相加")]
        [return: ActionNodeParam("集合")]
        public static System.Array concat([ActionNodeParam("集合")] object[] first, [ActionNodeParam("相加的集合")] object[] second)
        {
            // When one side is null, the other array instance itself is returned; when both are
            // null, an empty array is returned. Duplicates are kept, unlike union.
            if (first == null || second == null) return first ?? second ?? Array.Empty<object>();
            return first.Concat(second).ToArray();
        }

        [THHActionMethod(111019, "集合运算", "获取并集")]
        [return: ActionNodeParam("集合")]
        public static System.Array union([ActionNodeParam("集合A")] object[] first, [ActionNodeParam("集合B")] object[] second)
        {
            if (first == null || second == null) return first ?? second ?? Array.Empty<object>();
            // Union removes duplicates under the graph comparer, and its null handling matches
            // concat.
            return first.Union(second, GraphTypeHelper.graphEqualityComparer).ToArray();
        }

        [THHActionMethod(111020, "集合运算", "获取交集")]
        [return: ActionNodeParam("集合")]
        public static System.Array intersect([ActionNodeParam("集合A")] object[] first, [ActionNodeParam("集合B")] object[] second)
        {
            // Unlike union, a null on either side returns an empty array, because nothing can be
            // shared.
            if (first == null || second == null) return Array.Empty<object>();
            return first.Intersect(second, GraphTypeHelper.graphEqualityComparer).ToArray();
        }

        [THHActionMethod(111021, "集合运算", "是否是某集合的子集")]
        [return: ActionNodeParam("是否是子集")]
        public static bool isSubset([ActionNodeParam("集合")] object[] set, [ActionNodeParam("子集")] object[] subset)
        {
            // A null subset counts as contained in anything, even a null set. A null set contains
            // no non-null subset.
            if (subset == null) return true;
            if (set == null) return false;
            return set.isSubset(subset);
        }
    }

}
