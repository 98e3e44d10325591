/*
 * Shows a guide tip for valid view data and animates it with a phase that repeats every interval
 * seconds.
 */
using BJSYGameCore;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Controllers
{
	class GuideTipCtrl : GameObjectCtrl<MainSceneCtrl>
	{
		[SerializeField]
		private float interval = 1;
		[SerializeField]
		private GuideTip _ui;
		private float time;

		public void show(GuideTipViewData viewData)
		{
			if (viewData.isValid() == false)
			{
				this.hide();
				return;
			}

			this.gameObject.SetActive(true);
			this.time = 0;
			this._ui.show(viewData);
		}
		public void hide()
		{
			this.gameObject.SetActive(false);
			this._ui.hide();
		}

		void Update()
		{
			// Time wraps by modulo: with interval 1, 0.9 plus a 0.2 frame gives 0.1, which is
			// passed on as the phase.
			this.time += Time.deltaTime;
			this.time %= this.interval;
			this._ui.update(this.time / this.interval);
		}
	}
}
