/*
 * Exposes an Inspector-assigned Unity Toggle read-only to other UI code.
 */
using BJSYGameCore.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class GameOptionItemToggle : UIObject
    {
        [SerializeField] private Toggle _toggle;
        public Toggle Toggle => _toggle;
        
    }
}
