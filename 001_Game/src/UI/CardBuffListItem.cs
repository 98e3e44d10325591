/*
 * Copies one buff's sprite, name and description onto its image and two text fields, keeping no
 * state of its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class CardBuffListItem : MonoBehaviour
    {
        [SerializeField] private Image _image;
        [SerializeField] private Text _nameText;
        [SerializeField] private Text _descText;

        public void setBuff(CardBuffListItemViewData viewData)
        {
            _image.sprite = viewData.sprite;
            _nameText.text = viewData.name;
            _descText.text = viewData.desc;
        }
    }
}
