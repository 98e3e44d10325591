using System.Threading.Tasks;
using UnityEngine;
using BJSYGameCore.UI;
using TouhouCardEngine;
using Game;

namespace UI
{
    /// <summary>
    /// The popup shown beside a hovered card: the card's token and the keywords found in its
    /// description. It follows its target through setPosition.
    /// </summary>
    public class CardPopUpUI : UIObject
    {
        [SerializeField]
        private Card _tokenCard;
        [SerializeField]
        private RectTransform _keywordRoot;
        private System.Collections.Generic.List<RectTransform> _keywordItems = new System.Collections.Generic.List<RectTransform>();

        /// <summary>
        /// The battle table the popup is shown over; null outside a battle.
        /// </summary>
        private Game.BattleTable.BattleTableManager _table;

        /// <summary>
        /// Makes the popup show over a battle table.
        /// </summary>
        public void initTable(Game.BattleTable.BattleTableManager table)
        {
            _table = table;
        }

        /// <summary>
        /// Shows the popup at a world position with the token card (null for none) and the
        /// keyword explanations.
        /// </summary>
        public async Task show(Vector3 position, CardDefine token, CardSkinData tokenSkin, CardManager cardManager, Camera camera, string[] keywords)
        {
            setPosition(position);
            display();
            _tokenCard.gameObject.SetActive(token != null);
            // The keyword items are copies of the first child of the keyword root, each with a
            // "Name" and a "Desc" text.
            var template = _keywordRoot.GetChild(0) as RectTransform;
            template.gameObject.SetActive(false);
            BJSYGameCore.UI.UIHelper.updateList(_keywordRoot, template, _keywordItems, keywords.Length, (i, item) =>
            {
                item.Find("Name").GetComponent<TMPro.TMP_Text>().text = cardManager.getKeywordName(keywords[i]);
                item.Find("Desc").GetComponent<TMPro.TMP_Text>().text = cardManager.getKeywordDesc(keywords[i]);
            });
            if (token == null)
                return;
            if (_table != null)
                await Game.UIHelper.setCardDefine(_tokenCard, token, _table);
            else
                await Game.UIHelper.setCardDefine(_tokenCard, token, cardManager);
        }

        public void setPosition(Vector3 position)
        {
            transform.position = position;
        }

        protected override void Awake()
        {
            base.Awake();
            autoBind();
        }

        public void autoBind()
        {
            _tokenCard = transform.Find("TokenCard").GetComponent<Card>();
            _keywordRoot = transform.Find("Keywords") as RectTransform;
        }
    }
}
