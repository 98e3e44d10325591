/*
 * Shows one card in the menus and editors through three faces held at once, with setTypeByName
 * choosing which face is visible. Each setter writes its value into every face that has the
 * matching field, so switching the type later needs no refill, while the getters read the servant
 * face only. Awake binds the faces and the back by child name. Pointer enter and exit are reported
 * as hover events carrying the card.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI
{
    /// <summary>
    /// The card view of the menus and editors (not the engine's card): three faces, of which the
    /// one matching the card's type is shown, and hover events.
    /// </summary>
    public class Card : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        #region 组件
        [SerializeField]
        private ServantCardFace _servantCardFace;
        [SerializeField]
        private SpellCardFace _spellCardFace;
        [SerializeField]
        private ItemCardFace _itemCardFace;
        [SerializeField]
        private GameObject _backObj;
        /// <summary>
        /// The point the card popup follows while this card is hovered.
        /// </summary>
        [SerializeField]
        private Transform _centerTransform;
        #endregion

        public ServantCardFace servantCardFace => _servantCardFace;
        public SpellCardFace spellCardFace => _spellCardFace;
        public ItemCardFace itemCardFace => _itemCardFace;
        public Transform centerTransform => _centerTransform;

        public event Action<Card> onHoverEnter;
        public event Action<Card> onHoverExit;

        /// <summary>
        /// Servant and Master show the servant face, Spell and Skill the spell face, Item the item
        /// face. Any other name hides all three.
        /// </summary>
        public void setTypeByName(string typeName)
        {
            // The spell face is switched through its own setVisible, the other two by activating
            // their objects.
            _servantCardFace.gameObject.SetActive(typeName == "Servant" || typeName == "Master");
            _spellCardFace.setVisible(typeName == "Spell" || typeName == "Skill");
            _itemCardFace.gameObject.SetActive(typeName == "Item");
        }

        public void setFaceUp(bool faceUp)
        {
            // The back covers the faces when the card is face down; the chosen face stays set
            // underneath.
            _backObj.SetActive(!faceUp);
        }

        public void setCost(string cost)
        {
            // Cost is written to all three faces so whichever face is visible shows it.
            _servantCardFace.costPropNumber.text.text = cost;
            _spellCardFace.costPropNumber.text.text = cost;
            _itemCardFace.costPropNumber.text.text = cost;
        }

        public void setCostVisible(bool visible)
        {
            _servantCardFace.costPropNumber.gameObject.SetActive(visible);
            _spellCardFace.costPropNumber.gameObject.SetActive(visible);
            _itemCardFace.costPropNumber.gameObject.SetActive(visible);
        }

        public void setAttack(string attack)
        {
            // The spell face has no attack or life, so only the servant and item faces get them.
            _servantCardFace.attackPropNumber.text.text = attack;
            _itemCardFace.attackPropNumber.text.text = attack;
        }

        public void setLife(string life)
        {
            _servantCardFace.lifePropNumber.text.text = life;
            _itemCardFace.lifePropNumber.text.text = life;
        }

        /// <summary>
        /// Colors follow the same split as the values: cost on all three faces, attack and life on
        /// two.
        /// </summary>
        public void setCostColor(Game.BattleTable.PropertyNumberColor color)
        {
            _servantCardFace.costPropNumber.setTextColor(color);
            _spellCardFace.costPropNumber.setTextColor(color);
            _itemCardFace.costPropNumber.setTextColor(color);
        }

        public void setAttackColor(Game.BattleTable.PropertyNumberColor color)
        {
            _servantCardFace.attackPropNumber.setTextColor(color);
            _itemCardFace.attackPropNumber.setTextColor(color);
        }

        public void setLifeColor(Game.BattleTable.PropertyNumberColor color)
        {
            _servantCardFace.lifePropNumber.setTextColor(color);
            _itemCardFace.lifePropNumber.setTextColor(color);
        }

        public void setName(string name)
        {
            _servantCardFace.nameText.text = name;
            _spellCardFace.nameText.text = name;
            _itemCardFace.nameText.text = name;
        }

        public string getName()
        {
            // Reads the servant face, which holds the same text as the others as long as names are
            // set through setName.
            return _servantCardFace.nameText.text;
        }

        /// <summary>
        /// Only the servant face has a subname.
        /// </summary>
        public void setSubname(string subname)
        {
            _servantCardFace.subNameText.text = subname;
        }

        public string getSubname()
        {
            return _servantCardFace.subNameText.text;
        }

        public void setDesc(string desc)
        {
            _servantCardFace.descText.text = desc;
            _spellCardFace.descText.text = desc;
            _itemCardFace.descText.text = desc;
        }

        public string getDesc()
        {
            // Like getName, the servant face stands for all three.
            return _servantCardFace.descText.text;
        }

        /// <summary>
        /// The tag (race) is shown on the servant face only.
        /// </summary>
        public void setTag(string tag)
        {
            _servantCardFace.raceNameText.text = tag;
        }

        public void setImage(Sprite sprite)
        {
            _servantCardFace.image.sprite = sprite;
            // The spell face takes the sprite through its own setImage, the other two through
            // their image's sprite.
            _spellCardFace.setImage(sprite);
            _itemCardFace.image.sprite = sprite;
        }

        protected void Awake()
        {
            // Binding in Awake replaces any inspector references with the children named
            // ServantCardFace, SpellCardFace, ItemCardFace, Back and Center, which must exist or
            // the lookup throws.
            autoBind();
        }

        public void autoBind()
        {
            _servantCardFace = transform.Find("ServantCardFace").GetComponent<ServantCardFace>();
            _spellCardFace = transform.Find("SpellCardFace").GetComponent<SpellCardFace>();
            _itemCardFace = transform.Find("ItemCardFace").GetComponent<ItemCardFace>();
            _backObj = transform.Find("Back").gameObject;
            _centerTransform = transform.Find("Center");
        }

        /// <summary>
        /// Unity's event system calls this when the pointer enters the card; listeners get the
        /// card, so one handler can serve many cards.
        /// </summary>
        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            onHoverEnter?.Invoke(this);
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            onHoverExit?.Invoke(this);
        }
    }
}
