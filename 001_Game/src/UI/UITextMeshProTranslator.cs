/*
 * Translates a TextMeshPro label, using the label's current text as the key and an optional
 * comment and context set in the inspector.
 */
using MukioI18n;
using UnityEngine;

namespace UI
{
	[RequireComponent(typeof(TMPro.TextMeshProUGUI))]
	public class UITextMeshProTranslator : TranslateComponent<TMPro.TextMeshProUGUI>
	{
		[SerializeField] private string comment;
		[SerializeField] private string context;

		public override void Translate()
		{
			// A null or empty context uses the plain lookup. Otherwise _p looks the key up under
			// that context.
			if (string.IsNullOrEmpty(Context))
			{
				Component.text = provider._(Key);
			}
			else
			{
				Component.text = provider._p(Context, Key);
			}
		}

		protected override string getCommentInner()
		{
			return this.comment;
		}

		protected override string getContextInner()
		{
			return this.context;
		}

		protected override string getKeyInner()
		{
			return this.Component.text;
		}
	}
}
