using System.Linq;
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
        /// <summary>
        /// The keywords' names and explanations, a line each.
        /// </summary>
        [SerializeField]
        private TMPro.TextMeshProUGUI _keywordText;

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
            _keywordRoot.gameObject.SetActive(keywords.Length > 0);
            _keywordText.text = string.Join("\n", keywords.Select(k => $"<b>{cardManager.getKeywordName(k)}</b>: {cardManager.getKeywordDesc(k)}"));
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
            _keywordText = transform.Find("Keywords/Text").GetComponent<TMPro.TextMeshProUGUI>();
        }
    }
}
