/*
 * A text tip panel: display sets the message before showing the panel, and setPosition moves it in
 * world space.
 */
using BJSYGameCore.UI;
using TMPro;
using UnityEngine;

namespace UI
{
    public class TipBox : UIObject
    {
        [SerializeField] private TextMeshProUGUI _text;
        public TextMeshProUGUI Text => _text;

        public void display(string msg)
        {
            Text.text = msg;
            base.display();
        }

        public void setPosition(Vector3 pos)
        {
            rectTransform.position = pos;
        }
    }
}
