using TMPro;
using UnityEngine;

namespace Game.BattleTable
{
    /// <summary>
    /// Shows a player's gems: how many are left this turn and the maximum, as "gems/maximum" in its
    /// child "Text".
    /// </summary>
    public class GemUI : MonoBehaviour
    {
        [SerializeField]
        private TextMeshPro _text;

        private int _gem;

        private int _maxGem;

        public void setGem(int value)
        {
            _gem = value;
            updateText();
        }

        public void setMaxGem(int value)
        {
            _maxGem = value;
            updateText();
        }

        private void updateText()
        {
            if (_text == null)
                _text = transform.Find("Text").GetComponent<TextMeshPro>();
            _text.text = _gem + "/" + _maxGem;
        }
    }
}
