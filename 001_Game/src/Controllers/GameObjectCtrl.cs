/*
 * Base for scene controllers that finds the SceneCtrl of type T in its own GameObject's scene when
 * none is serialized. scene looks it up lazily, Start fills it if still unset, Reset always finds
 * it again, and game forwards to scene.game.
 */
using BJSYGameCore;
using Game;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using TouhouCardEngine;
using UI;

namespace Controllers
{
	class GameObjectCtrl<T> : MonoBehaviour where T : SceneCtrl
	{
		public MainManager game { get { return this.scene.game; } }
		public T scene
		{
			get
			{
				if (this._scene == null)
				{
					this._scene = TransformHelper.findComponentInScene<T>(this.gameObject.scene);
				}
				return this._scene;
			}
		}

		[SerializeField]
		private T _scene;

		protected void Start()
		{
			if (this._scene == null)
			{
				this._scene = TransformHelper.findComponentInScene<T>(this.gameObject.scene);
			}
		}
		protected void Reset()
		{
			this._scene = TransformHelper.findComponentInScene<T>(this.gameObject.scene);
		}
	}
}
