/*
 * Replay control panel with a play button, a label and a next-move button. autoInit finds the
 * three controls by child name and wires both buttons' onClick to private callbacks, which
 * re-raise the clicks as C# events carrying this panel; autoClear unwires them. The lazy getters
 * only find controls and never add listeners, so clicks reach subscribers only after autoInit.
 */
using System;
using TouhouCardEngine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using BJSYGameCore;
using BJSYGameCore.UI;
using BJSYGameCore.AutoCompo;
using UnityUIExtensions;
using DG.Tweening;

namespace UI
{
    public class ReplayPlayerPanel : UIObject
    {
        #region 组件

        public UnityEngine.UI.Button _playButton;
        public const string PATH_PLAYBUTTON = "PlayButton";
        public Text _playText;
        public const string PATH_PLAYTEXT = "PlayText";
        public UnityEngine.UI.Button _nextMoveButton;
        public const string PATH_NEXTMOVEBUTTON = "NextMoveButton";

        //只负责挂载控件
        public void autoInit()
        {
            // transform.Find returns null for a missing child, so GetComponent here throws if
            // PATH_PLAYBUTTON is not a direct child, and the later controls stay unbound.
            _playButton = transform.Find(PATH_PLAYBUTTON).GetComponent<UnityEngine.UI.Button>();
             // Calling autoInit twice adds this listener twice, so each click would raise
             // onPlayButtonClick twice; pair each autoInit with one autoClear.
             _playButton.onClick.AddListener(PlayButtonClickCallback);
            _playText = transform.Find(PATH_PLAYTEXT).GetComponent<Text>();
            _nextMoveButton = transform.Find(PATH_NEXTMOVEBUTTON).GetComponent<UnityEngine.UI.Button>();
             _nextMoveButton.onClick.AddListener(NextMoveButtonClickCallback);
        }

        public void autoClear() { 
            _playButton.onClick.RemoveListener(PlayButtonClickCallback);
            _nextMoveButton.onClick.RemoveListener(NextMoveButtonClickCallback);
        }

//auto-generated started, do not modify 
        //只负责绑定控件，不负责对控件加载
        public UnityEngine.UI.Button playButton{get{if(_playButton == null){_playButton = transform.Find(PATH_PLAYBUTTON).GetComponent<UnityEngine.UI.Button>();}return _playButton;}}
        public event Action<ReplayPlayerPanel> onPlayButtonClick;
        /// <summary>
        /// With no subscribers the event is null and the click is ignored; the next-move callback
        /// below works the same way.
        /// </summary>
        void PlayButtonClickCallback(){if(this.onPlayButtonClick != null){this.onPlayButtonClick(this);}}
        public Text playText{get{if(_playText == null){_playText = transform.Find(PATH_PLAYTEXT).GetComponent<Text>();}return _playText;}}
        public UnityEngine.UI.Button nextMoveButton{get{if(_nextMoveButton == null){_nextMoveButton = transform.Find(PATH_NEXTMOVEBUTTON).GetComponent<UnityEngine.UI.Button>();}return _nextMoveButton;}}
        public event Action<ReplayPlayerPanel> onNextMoveButtonClick;
        void NextMoveButtonClickCallback(){if(this.onNextMoveButtonClick != null){this.onNextMoveButtonClick(this);}}
  //auto-generated finished, do not modify 

        #endregion
    }

}
