/*
 * Draws a copy of a gem that follows the pointer while it is dragged, then glides back to the gem
 * it was taken from and removes itself. The tracked source gem stays hidden while the copy is
 * active and is shown again when the copy arrives or when changeSource swaps it out.
 */
using System;
using UnityEngine;

namespace UI {
	public class DraggingCardGem : MonoBehaviour {
		[SerializeField] private CardGem _gem = null;
		[SerializeField] private bool _isDragging = false;
		[SerializeField] private CardGem _sourceGem = null;
		[SerializeField] private float _returnSpeed = 0.5f;

		public event Action<DraggingCardGem> onDestroy = null;

		public CardGem gem => _gem;

		public void startDrag(CardGem sourceGem) {
			_isDragging = true;
			move(sourceGem.transform.position);
			_sourceGem = sourceGem;
			_sourceGem.setVisible(false);
		}

		/// <summary>
		/// Shows the old source before hiding the new one. A null gem clears the source, and Update
		/// then has nothing to return to.
		/// </summary>
		public void changeSource(CardGem gem) {
			if (_sourceGem) {
				_sourceGem.setVisible(true);
			}
			_sourceGem = gem;
			if (_sourceGem) {
				_sourceGem.setVisible(false);
			}
		}

		public void release() {
			_isDragging = false;
		}

		public void move(Vector2 position) {
			var curPos = transform.position;
			curPos.x = position.x;
			curPos.y = position.y;
			transform.position = curPos;
		}

		public void destroy() {
			Destroy(gameObject);
			// Unity defers Destroy to the end of the frame, so listeners still receive a live
			// object here. The event is then cleared so a second destroy call raises nothing.
			onDestroy?.Invoke(this);
			onDestroy = null;
		}

		private void Update() {
			if (!_isDragging && _sourceGem) {
				var gemTransform = _gem.transform;
				var delta = _sourceGem.transform.position - gemTransform.position;
				// Each frame closes _returnSpeed of the remaining gap. At 0.5, a 400-unit gap
				// becomes 200, then 100, then 50.
				gemTransform.position += delta * _returnSpeed;
				// The check uses the squared distance, so the return ends once the copy is within
				// sqrt(2000), about 44.7 units, of the source.
				if (delta.sqrMagnitude < 2000) {
					if (_sourceGem) {
						_sourceGem.setVisible(true);
						_sourceGem = null;
					}
					destroy();
				}
			}
		}
	}
}
