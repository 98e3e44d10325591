using System;
using System.Threading.Tasks;
using BJSYGameCore;
using Game.Replays;
using TouhouCardEngine;

namespace Game
{
    /// <summary>
    /// 开始并管理一局游戏：本地、远程、PVE与回放
    /// </summary>
    public class GameManager : Manager
    {
        /// <summary>
        /// 游戏结束时，参数为胜者
        /// </summary>
        public event Action<Player[]> onGameFinished;
        /// <summary>
        /// 从游戏界面退出时
        /// </summary>
        public event Action onGameQuit;
        /// <summary>
        /// 一局游戏结束并离开游戏后
        /// </summary>
        public event Action onGameEnd;

        /// <summary>
        /// 与网络管理器共用的网络逻辑
        /// </summary>
        public NetworkingLogic nwLogic { get; set; }
        /// <summary>
        /// 当前游戏是否是PVE游戏
        /// </summary>
        public bool isPVE { get; private set; }
        /// <summary>
        /// 当前游戏中的本地玩家
        /// </summary>
        public Player localPlayer { get; private set; }

        public Task startLocalGame(RoomData room)
        {
            throw new NotImplementedException();
        }

        public void startRemoteGame(RoomData room)
        {
            throw new NotImplementedException();
        }

        public Task startPVEGame(RoomData room)
        {
            throw new NotImplementedException();
        }

        public void startReplayGame(ReplayData replay)
        {
            throw new NotImplementedException();
        }

        public Animations.AnimationDefine getAnimationDefine(DefineReference animRef)
        {
            throw new NotImplementedException();
        }
    }
}
