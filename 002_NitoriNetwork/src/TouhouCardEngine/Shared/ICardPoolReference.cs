/*
 * Identifies a specific version of a card pool by id and version number. Extensions compare two
 * references and copy one into a CardPoolReference.
 */
namespace TouhouCardEngine.Shared
{
    /// <summary>
    /// 能指向一个卡池的某个版本的对象
    /// </summary>
    public interface ICardPoolReference
    {
        long CardPoolID { get; }
        int CardPoolVersion { get; }
    }
    public static class CardPoolReferenceHelper
    {
        /// <summary>
        /// 两者是否指向同一个卡池的同一个版本
        /// </summary>
        public static bool CompareCardPool(this ICardPoolReference a, ICardPoolReference b)
        {
            // Two null references count as equal, and a single null counts as different.
            if (a == null || b == null)
                return a == b;
            return a.CardPoolID == b.CardPoolID && a.CardPoolVersion == b.CardPoolVersion;
        }
        public static CardPoolReference ToReference(this ICardPoolReference pool)
        {
            return new CardPoolReference(pool.CardPoolID, pool.CardPoolVersion);
        }
    }
}
