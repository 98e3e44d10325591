/*
 * Names the three kinds of room resource and maps each kind to the word that names it in resource
 * paths. The other members are aliases with the same underlying values, so ResourceType.Image, for
 * example, maps to "pic".
 */
using System;

namespace TouhouCardEngine
{
    /// <summary>
    /// 资源类型。卡池、图片、音效各一种，其余名字是同一种资源的别名。
    /// </summary>
    public enum ResourceType
    {
        CardPool,
        Texture,
        Sound,
        Card = CardPool,
        Pic = Texture,
        Image = Texture,
        CardPicture = Texture,
        texture = Texture,
        Audio = Sound,
        SOUND = Sound,
    }

    public static class ResourceTypeHelper
    {
        /// <summary>
        /// 资源类型在资源路径中的名字
        /// </summary>
        public static string GetString(ResourceType type)
        {
            switch (type)
            {
                case ResourceType.CardPool:
                    return "card";
                case ResourceType.Texture:
                    return "pic";
                case ResourceType.Sound:
                    return "sound";
                default:
                    // Reached only for a value cast from a number outside the three kinds.
                    throw new ArgumentOutOfRangeException(nameof(type));
            }
        }
    }
}
