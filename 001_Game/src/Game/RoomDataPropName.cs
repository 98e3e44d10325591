using System.Linq;
using TouhouCardEngine;
using TouhouHeartstone;
using MessagePack;
using System;

namespace Game
{
    /// <summary>
    /// 用于取值的Room.Prop变量有统一的管理方式，使代码更易读，易维护
    /// GetXXX(),SetXXX(),XXX的大致意思都是获得卡池加载完成的自定义卡，也就是实际游戏了中的用到的自定义卡。
    /// </summary>
    public static class RoomDataPropName
    {
        /// <summary>
        /// 弃用原因,每个常量代表不同的变量,如果序列化时一起序列化,反序列化后option的(非基类)值是个Default,且无法替代(因为Int下限为0),很是扯淡
        /// 还有在GameLogic中,网络发送时不包含基类属性,是真的扯淡.
        /// 突然又想,这样也有好处,方便序列化时忽略不发送
        /// </summary>
        [Obsolete]//属性里保存Option的信息时，只序列化了derived class的属性，没有序列化HearthstoneOption的属性，不确定其使用价值
        public const string OPTION_GAMEOPTION = "option";
        /// <summary>
        /// Builds the option from individual room props; any missing prop falls back to its type
        /// default, and card pools fall back to an empty array.
        /// </summary>
        public static HearthstoneOption getOption(this RoomData room)
        {
            var option = new HearthstoneOption()
            {
                randomSeed = room.getRandomSeed(),
                shuffle = room.getShuffle(),
                sortedPlayers = room.getSortedPlayers(),
                startGem = room.getStartGem(),
                gameRuleMode = room.getGameRuleMode(),
                timeoutForInitReplace = room.getTimeoutForInitReplace(),
                timeoutForTurn = room.getTimeoutForTurn(),
                cardPools = room.getCardPools(),
            };
            return option;
        }

        /// <summary>
        /// Writes each field as its own prop so subclass option values survive; game rule mode is
        /// not included.
        /// </summary>
        public static void setOption(this RoomData room, HearthstoneOption value)
        {
            //这部分不能直接set GameOption，因为这会导致Ex的属性丢失
            room.setOption(RoomDataPropName.Option.RandomSeed ,value.randomSeed);
            room.setOption(RoomDataPropName.Option.SortedPlayers, value.sortedPlayers);
            room.setOption(RoomDataPropName.Option.Shuffle, value.shuffle);
            room.setOption(RoomDataPropName.Option.TimeoutForInitReplace, (int)value.timeoutForInitReplace);
            room.setOption(RoomDataPropName.Option.TimeoutForTurn, (int)value.timeoutForTurn);
            room.setOption(RoomDataPropName.Option.StartGem, value.startGem);
            room.setOption(RoomDataPropName.Option.CardPools, value.cardPools);
        }

        /// <summary>
        /// The prop key is the enum member's name, so renaming an Option member orphans values
        /// stored under the old name.
        /// </summary>
        public static void setOption(this RoomData room, Option prop, object value)
        {
            room.setProp(prop.ToString(), value);
        }
        /// <summary>
        /// Returns default(T) when the prop is missing or cannot be read as T, so 0, false or null
        /// are indistinguishable from unset.
        /// </summary>
        public static T getOption<T>(this RoomData room, Option prop)
        {
            T v;
            if (room.tryGetProp(prop.ToString(), out v))
                return v;
            return default(T);
        }

        /// <summary>
        /// 获得RandomSeed
        /// </summary>
        /// <param name="room"></param>
        /// <returns></returns>
        public static int getRandomSeed(this RoomData room)
        {
            return room.getOption<int>(Option.RandomSeed);
        }


        /// <summary>
        /// 获得Shuffle
        /// </summary>
        /// <param name="room"></param>
        /// <returns></returns>
        public static bool getShuffle(this RoomData room)
        {
            return room.getOption<bool>(Option.Shuffle);
        }

        /// <summary>
        /// 获得SortedPlayers
        /// </summary>
        /// <param name="room"></param>
        /// <returns></returns>
        public static int[] getSortedPlayers(this RoomData room)
        {
            return room.getOption<int[]>(Option.SortedPlayers);
        }

        /// <summary>
        /// 获得TimeoutForInitReplace
        /// </summary>
        /// <param name="room"></param>
        /// <returns></returns>
        public static int getTimeoutForInitReplace(this RoomData room)
        {
            return room.getOption<int>(Option.TimeoutForInitReplace);
        }

        /// <summary>
        /// 获得TimeoutForTurn
        /// </summary>
        /// <param name="room"></param>
        /// <returns></returns>
        public static int getTimeoutForTurn(this RoomData room)
        {
            return room.getOption<int>(Option.TimeoutForTurn);
        }
        
        /// <summary>
        /// 获得StartGem资源 (就是提供给卡组使用的资源数,和初始血量是不一样的)
        /// </summary>
        /// <param name="room"></param>
        /// <returns></returns>
        public static int getStartGem(this RoomData room)
        {
            return room.getOption<int>(Option.StartGem);
        }
        
        /// <summary>
        /// 获得游戏规则模式
        /// </summary>
        /// <param name="room"></param>
        /// <returns></returns>
        public static int getGameRuleMode(this RoomData room)
        {
            int v;
            if (room.tryGetProp("RoomMode", out v))
                return v;
            return 0;
        }

        /// <summary>
        /// 获得CardPools
        /// </summary>
        /// <param name="roomData"></param>
        /// <returns></returns>
        public static CardPoolInfoPack[] getCardPools(this RoomData roomData)
        {
            // Never returns null; a missing prop becomes an empty array.
            var res = roomData.getOption<CardPoolInfoPack[]>(Option.CardPools);
            if (res != null) return res;
            else return new CardPoolInfoPack[0];
        }

        public static void setRoomName(this RoomData room, string name)
        {
            room.setProp("RoomName", name);
        }
        public static string getRoomName(this RoomData room)
        {
            // A missing name reads as empty rather than null.
            if (room.tryGetProp("RoomName", out string v))
                return v;
            return string.Empty;
        }

        public static void setRoomPassword(this RoomData roomData, string password)
        {
            roomData.setProp("RoomPass", password);
        }
        public static string getRoomPassword(this RoomData roomData)
        {
            // A missing password reads as empty, the same as a room with no password.
            if (roomData.tryGetProp("RoomPass", out string v))
                return v;
            return string.Empty;
        }

        /// <summary>
        /// Member names, not numeric values, are used as prop keys, so reordering is harmless but
        /// renaming is not.
        /// </summary>
        public enum Option
        {
            RandomSeed,
            SortedPlayers,
            Shuffle,
            TimeoutForInitReplace,
            TimeoutForTurn,
            StartGem,
            AllowCustomCards,
            CardPools
        }
    }
}
