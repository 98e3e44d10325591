/*
 * Zooms and pans a content RectTransform inside a viewport. The mouse wheel scales uniformly
 * around the point under the cursor, or the viewport position, clamped to the min and max scale. A
 * two-finger drag scales by the change in distance between the fingers around their previous
 * midpoint, then pans by how far the midpoint moved. OnPointerDown records the starting touches,
 * OnDrag compares against and then replaces them each frame, and OnPointerUp clears isTouchZooming
 * once fewer than two touches remain.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UI {
public class ScaleScrollHandler : MonoBehaviour, IScrollHandler, IPointerDownHandler, IDragHandler, IPointerUpHandler{
	[SerializeField] private float _minScale = 1;
	[SerializeField] private float _maxScale = 2;
	[SerializeField] private float _scrollZoomSpeed = 0.1f;
	
	[SerializeField] private RectTransform _viewport;
	[SerializeField] private RectTransform _content;
	
	public event System.Action<ScaleScrollHandler, PointerEventData> onScroll;
	
	private bool _isTouchZooming;
	private Touch _perviousTouch1;
	private Touch _perviousTouch2;
	
	public bool isTouchZooming {
		get {
			return _isTouchZooming;
		}
	}

	void IScrollHandler.OnScroll(PointerEventData eventData) {
		// 鼠标滚轮
		var delta = Input.GetAxis("Mouse ScrollWheel") * _scrollZoomSpeed;
		var oldScale = _content.localScale.x;
		var newScale = oldScale + delta;
		newScale = Mathf.Clamp(newScale, _minScale, _maxScale);
		_content.localScale = Vector3.one * newScale;
		// 鼠标的位置转换为content的位置
		var zoomPoint = _content.parent.InverseTransformPoint(_viewport.position);
		if (eventData != null) {
			if (eventData.pointerCurrentRaycast.isValid) {
				zoomPoint = _content.parent.InverseTransformPoint(eventData.pointerCurrentRaycast.worldPosition);
			}
		}
		// Scaling the offset from zoomPoint keeps that point fixed. For example, content at 0,
		// zoomPoint at 100 and scale going from 1 to 1.1 give -110 + 100 = -10, and 100 × 1.1 - 10
		// is still 100.
		var scaleRate = newScale / oldScale;
		var newPosition = _content.localPosition - zoomPoint;
		newPosition.x *= scaleRate;
		newPosition.y *= scaleRate;
		_content.localPosition = zoomPoint + newPosition;
		
		onScroll?.Invoke(this, eventData);
	}
	void IPointerDownHandler.OnPointerDown(PointerEventData eventData) {
		// A single touch or a mouse press records nothing; pinching needs two touches.
		if (Input.touchCount <= 1) {
			return;
		}
		var t0 = Input.GetTouch(0);
		var t1 = Input.GetTouch(1);
		// 记录一开始的触屏坐标
		if (t0.phase == TouchPhase.Began || t1.phase == TouchPhase.Began) {
			_perviousTouch1 = t0;
			_perviousTouch2 = t1;
		}
	}
	
	void IDragHandler.OnDrag(PointerEventData eventData) {
		if (Input.touchCount <= 1) {
			// Marks single-pointer drags as used and does no zoom or pan.
			eventData.Use();
			return;
		}
		
		_isTouchZooming = true;
		
		var t0 = Input.GetTouch(0);
		var t1 = Input.GetTouch(1);
		var cam = eventData.pressEventCamera;
		// 获取世界坐标下的上一次触控次的坐标
		var t0LastPos = (Vector2)cam.ScreenToWorldPoint(_perviousTouch1.position);
		var t1LastPos = (Vector2)cam.ScreenToWorldPoint(_perviousTouch2.position);
		// 获取世界坐标下的本次触控次的坐标
		var t0CurPos = (Vector2)cam.ScreenToWorldPoint(t0.position);
		var t1CurPos = (Vector2)cam.ScreenToWorldPoint(t1.position);
		// 获取两次触控中两点（世界坐标）之间的距离
		var dsLast = Vector2.Distance(t0LastPos, t1LastPos);
		var dsCur = Vector2.Distance(t0CurPos, t1CurPos);
		// 计算出缩放系数
		var zoomRate = dsCur / dsLast;
		// 求出两个触控点的中间点
		var lastMidPos = (Vector3)(t0LastPos + t1LastPos) / 2;
		var curMidPos = (Vector3)(t0CurPos + t1CurPos) / 2;
		// 求出新的缩放结果
		var newScale = _content.localScale * zoomRate;
		// 发生了缩放动作且缩放倍数在指定范围内, 开始缩放
		if (zoomRate != 1.0f && newScale.x < _maxScale && newScale.y < _maxScale && newScale.x > _minScale && newScale.y > _minScale) {
			// 求出根据中点和缩放系数求出面板新的坐标
			var oldContentPos = _content.position;
			// Scales the content position about the last midpoint M, giving M + rate × (old − M),
			// so the point under M stays under it.
			var newContentPos = (1 - zoomRate) * lastMidPos + zoomRate * oldContentPos;
			// 执行缩放
			_content.localScale = newScale;
			// 偏移面板至新坐标
			_content.position = newContentPos;
		}
		// 进行平移
		_content.position += curMidPos - lastMidPos;
		
		// 记录本次触控坐标
		_perviousTouch1 = t0;
		_perviousTouch2 = t1;
	}
	
	void IPointerUpHandler.OnPointerUp(PointerEventData eventData) {
		// While two or more touches remain, the zooming flag stays set.
		if (Input.touchCount > 1) {
			return;
		}
		_isTouchZooming = false;
	}
}
}
