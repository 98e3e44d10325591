/*
 * Drives the effect editor: display shows a given effect's action graph and refreshes the event
 * trigger-time names on the panel, while createEffectByIndex makes new effects through game.card
 * and hands each one to onCreateEffect listeners. An event effect takes two steps: the panel's
 * dialog opens first, and only its confirm callback, wired in Awake, builds the effect with an
 * event entry node for the chosen time. Graph edits reported by the graph controller are passed on
 * as OnGraphEdited.
 */
using System;
using UnityEngine;
using System.Threading.Tasks;
using UI;
using TouhouCardEngine;
using TouhouHeartstone;
using BJSYGameCore.UI;

namespace Controllers
{
	class EffectEditorCtrl : GameObjectCtrl<MainSceneCtrl>
	{
		[SerializeField]
		private EffectEditorPanel _ui;
		[SerializeField]
		private ActionNodeGraphCtrl _actionNodeGraphCtrl;

		private TouhouCardEngine.GeneratedEffect _effect;

		/// <summary>
		/// _effect is set before the graph is awaited, so getCurrentEffect already returns the new
		/// effect while it loads; the trigger-time names are refreshed only after the graph is
		/// shown.
		/// </summary>
		public async Task display(TouhouCardEngine.GeneratedEffect effect)
		{
			this._effect = effect;
			this.gameObject.SetActive(true);
			await _actionNodeGraphCtrl.display(effect);
			this.updateEventTriggerTimes();
		}
		public void updateEventTriggerTimes()
		{
			this._ui.setEventTypeNames(this.eventTriggerTimeEditorNames);
		}

		public TouhouCardEngine.GeneratedEffect getCurrentEffect()
		{
			return this._effect;
		}
		public void hideActionGraph()
		{
			this._effect = null;
			this._actionNodeGraphCtrl.hide();
		}

		private long curCardPoolId { get { return game.editor.currentCardPoolId; } }
		private TouhouCardEngine.EventTriggerTime[] eventTriggerTimes
		{
			get
			{
				return this.scene.editor.eventTriggerTimes;
			}
		}
		private string[] eventTriggerTimeEditorNames
		{
			get
			{
				return this.scene.editor.eventTriggerTimeEditorNames;
			}
		}

		public event Action<TouhouCardEngine.GeneratedEffect> onCreateEffect;
		public event Action OnGraphEdited;

		public void createEffectByIndex(int index)
		{
			if ((int)GeneratedEffectType.EventEffect == index)
			{
				//事件效果再选择发生时机
				this._ui.setEventTypeValue(0);
				this._ui.displayEventEffectDialog(true);
			}
			else
			{
				this.createEffect(index);
			}
		}
		public void Awake()
		{
			this._ui.onConfirmCreateEventEffect += this.onConfirmCreateEventEffectCallback;
			this._actionNodeGraphCtrl.OnGraphEdited += this.OnGraphEditedCallback;
		}

		void OnGraphEditedCallback()
		{
			this.OnGraphEdited?.Invoke();
		}
		void onConfirmCreateEventEffectCallback(int index)
		{
			var effect = this.game.card.createEffectByIndex((int)GeneratedEffectType.EventEffect);
			// index selects from eventTriggerTimes, so it must line up with
			// eventTriggerTimeEditorNames shown in the dialog; both come from scene.editor.
			EventTriggerTime time = this.eventTriggerTimes[index];
			var obj = this.game.card.getEventDefineInEnv(time.defineRef, this.game.editor.getEnvCardPoolRefs(), true);
			THHActionGraph.createEventEntryNode(effect.graph, obj, time.type, 0, 0);
			this.onCreateEffect?.Invoke(effect);
			this._ui.displayEventEffectDialog(false);
		}
		TouhouCardEngine.GeneratedEffect createEffect(int index)
		{
			var effect = this.game.card.createEffectByIndex(index);
			this.onCreateEffect?.Invoke(effect);
			return effect;
		}
	}
}
