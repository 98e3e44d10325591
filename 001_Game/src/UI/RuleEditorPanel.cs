/*
 * Rule editor that adds a card page and a name field to the editor base. Its page lists append the
 * card page and indicator to the base ones, so displayPage switches between nodes and card pages,
 * and reset opens the card page rather than the nodes page.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class RuleEditorPanel : EditorPanelBase
    {

        [Header("Rule Page")]
        [SerializeField] private InputField _nameInputField;

        [Header("Pages")]
        [SerializeField] private Button _cardPageButton;
        [SerializeField] private GameObject _cardPage;
        [SerializeField] private GameObject _cardPageIndicator;

        public event System.Action<string> onNameChanged;

        public void setName(string name)
        {
            _nameInputField.SetTextWithoutNotify(name);
        }

        protected override void Awake()
        {
            base.Awake();

            _cardPageButton.onClick.AddListener(onClickRulePageButtonCallback);

            // The name event is tied to onEndEdit, and setName writes without notifying, so only
            // finished user edits raise onNameChanged.
            _nameInputField.onEndEdit.AddListener(onNameChangedCallback);
        }

        private void onClickRulePageButtonCallback()
        {
            displayPage(_cardPage, _cardPageIndicator);
        }
        private void onNameChangedCallback(string name)
        {
            onNameChanged?.Invoke(name);
        }

        public override void reset()
        {
            displayPage(_cardPage, _cardPageIndicator);
        }
        protected override IEnumerable<GameObject> getPages()
        {
            return base.getPages().Append(_cardPage);
        }
        protected override IEnumerable<GameObject> getPageIndicators()
        {
            return base.getPageIndicators().Append(_cardPageIndicator);
        }
    }
}
