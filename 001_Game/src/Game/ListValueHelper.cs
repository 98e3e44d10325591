/*
 * Reads and writes values nested in lists and key/value `Pair`s by following an index path one
 * level at a time. On a `Pair`, index 0 means its key and 1 its value; on an `IList`, the index is
 * a position in the list. Reads return null or `default` when the path cannot be followed. The
 * replace method recurses along the path and writes each result back into its parent. `cloneValue`
 * copies a value only when it implements `ICloneable`.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TouhouCardEngine;

namespace Game
{
    public static class ListValueHelper
    {
        /// <summary>
        /// A null or empty path returns the value itself. For example, for the value `[[a, b],
        /// Pair(k, v)]`, the path {1, 1} goes to the Pair and then its value, giving `v`, while {0,
        /// 5} or {0, 0, 0} returns null.
        /// </summary>
        public static object getListElementByIndexes(this object value, int[] itemIndexes)
        {
            if (itemIndexes == null || itemIndexes.Length == 0)
                return value;
            object currentItemValue = value;
            foreach (var itemIndex in itemIndexes)
            {
                // Reaching a Pair continues the walk into its key or value.
                if (currentItemValue is Pair pair)
                {
                    if (itemIndex == 0)
                    {
                        currentItemValue = pair.key;
                    }
                    else if (itemIndex == 1)
                    {
                        currentItemValue = pair.value;
                    }
                    else
                    {
                        return null;
                    }
                }
                else if (currentItemValue is IList list)
                {
                    if (itemIndex >= 0 && itemIndex < list.Count)
                        currentItemValue = list[itemIndex];
                    else
                        return null;
                }
                else
                {
                    return null;
                }
            }

            return currentItemValue;
        }

        /// <summary>
        /// A null element fails the `is T` test, so a slot holding null reports false even when `T`
        /// is a reference type.
        /// </summary>
        public static bool tryGetListElementByIndexes<T>(this object value, int[] itemIndexes, out T result)
        {
            object currentItemValue = getListElementByIndexes(value, itemIndexes);
            if (currentItemValue is T val)
            {
                result = val;
                return true;
            }
            else
            {
                result = default;
                return false;
            }
        }

        /// <summary>
        /// Gives `default(T)` both when the path fails and when the element has another type, so
        /// the two cases cannot be told apart; use the `try` form when that matters.
        /// </summary>
        public static T getListElementByIndexes<T>(this object value, int[] itemIndexes)
        {
            if (value.tryGetListElementByIndexes<T>(itemIndexes, out var result))
            {
                return result;
            }
            return default;
        }

        /// <summary>
        /// Returns whether the element was replaced, and passes back through `newValue` the
        /// container to keep. For example, with `[[1, 2], [3, 4]]`, the path {1, 0} and the value
        /// 9, the call recurses into `[3, 4]`, which becomes `[9, 4]`, and returns true with the
        /// outer list changed in place. A null or empty path replaces the whole value.
        /// </summary>
        public static bool replaceListElementByIndexes(this object listValue, int[] itemIndexes, object value, out object newValue)
        {
            if (itemIndexes != null && itemIndexes.Length > 0)
            {
                var index = itemIndexes[0];
                if (listValue is IList list)
                {
                    if (itemIndexes.Length > 1)
                    {
                        if (index >= 0 && index < list.Count)
                        {
                            var containerValue = list[index];
                            // The rest of the path is handled by recursion, and the inner result
                            // is written back even when it fails; in that case the slot gets back
                            // the container it already held.
                            bool replaceOK = replaceListElementByIndexes(containerValue, itemIndexes.Skip(1).ToArray(), value, out var newValueInner);
                            list[index] = newValueInner;
                            newValue = list;
                            return replaceOK;
                        }
                        else
                        {
                            newValue = listValue;
                            return false;
                        }
                    }
                    else
                    {
                        list[index] = value;
                        newValue = list;
                        return true;
                    }
                }
                else if (listValue is Pair pair)
                {
                    if (itemIndexes.Length > 1)
                    {
                        if (index == 0)
                        {
                            // Whatever the recursive call returns is assigned back to the key (and
                            // to the value in the next branch), so a rebuilt inner value lands in
                            // the `Pair`.
                            var replaceOK = replaceListElementByIndexes(pair.key, itemIndexes.Skip(1).ToArray(), value, out var newValueInner);
                            pair.key = newValueInner;
                            newValue = pair;
                            return replaceOK;
                        }
                        else if (index == 1)
                        {
                            var replaceOK = replaceListElementByIndexes(pair.value, itemIndexes.Skip(1).ToArray(), value, out var newValueInner);
                            pair.value = newValueInner;
                            newValue = pair;
                            return replaceOK;
                        }
                        else
                        {
                            newValue = pair;
                            return false;
                        }
                    }
                    else
                    {
                        if (index == 0)
                        {
                            pair.key = value;
                        }
                        else if (index == 1)
                        {
                            pair.value = value;
                        }
                        else
                        {
                            newValue = pair;
                            return false;
                        }
                        newValue = pair;
                        return true;
                    }
                }
                else
                {
                    // Values that are neither lists nor Pairs cannot be indexed, so they come back
                    // unchanged and the call reports failure.
                    newValue = listValue;
                    return false;
                }
            }
            else
            {
                newValue = value;
                return true;
            }
        }

        /// <summary>
        /// If a value is not `ICloneable`, or `Clone` returns a different type, the original
        /// reference is returned and stays shared with the caller. `LocalizedString` implements
        /// `ICloneable` and is copied, while `LocalizedResource` does not and is returned as is.
        /// </summary>
        public static T cloneValue<T>(this T value)
        {
            if (value is System.ICloneable cloneableValue)
            {
                var valueCloned = cloneableValue.Clone();
                if (valueCloned is T)
                {
                    return (T)valueCloned;
                }
                else
                {
                    return value;
                }
            }
            return value;
        }
    }
}
