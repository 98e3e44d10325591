/*
 * Wraps a single Card child. autoBind, called from Awake after base.Awake, caches it, and the Card
 * getter repeats the Find on the Card child whenever that cached reference is null, including
 * after it has been destroyed.
 */
using System.Collections;       	// C#集合包
using System.Collections.Generic;	// C#泛型集合包
using UnityEngine;                  // Unity主包
using UnityEngine.UI;               // Unity界面包
using BJSYGameCore.UI;          // BJSY游戏核心界面包
using MukioI18n;					// Mukio国际化

namespace UI
{
    public class InfoCard : UIObject
    {
        [SerializeField]
        private Card  _Card;
        public Card Card
        {
            get
            {
                if (_Card == null)
                {
                    _Card = this.transform.Find("Card").GetComponent<Card>();
                }
                return _Card;
            }
        }
        
        protected override void Awake()
		{
            base.Awake();
			autoBind();
		}

        public void autoBind()
        { 
            _Card = this.transform.Find("Card").GetComponent<Card>();
        }
	}
}
