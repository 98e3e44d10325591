/*
 * Places a highlight frame and a tip box over a target RectTransform for a tutorial step. show
 * stores the target, reparents under the given or default parent, snaps into place and lays out
 * the tip box and the optional drag hint. update, called from outside with a time value, follows
 * the target, hides the root while the target is inactive, and grows the frame along sizeCurve.
 * hide clears the target, which turns update into a no-op.
 */
using BJSYGameCore;
using TouhouCardEngine;
using TouhouHeartstone;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace UI {
/// <summary>
/// 新手引导需要用的黄色框框 + 提示框框
/// </summary>
public class GuideTip : MonoBehaviour {
	/// <summary>
	/// The extra width and height the frame reaches when sizeCurve evaluates to 1.
	/// </summary>
	[SerializeField] private Vector2 sizeDelta = new Vector2(50, 50);
	[SerializeField] private GameObject rootObj;
	[SerializeField] private Transform defaultParent;
	
	[Header("Frame")]
	[SerializeField] private RectTransform targetTransform;
	[SerializeField] private AnimationCurve sizeCurve;
	[SerializeField] private RectTransform frameTransform;

	[Header("Tipbox")]
	[SerializeField] private TextMeshProUGUI tipboxText;
	[SerializeField] private RectTransform tipboxTransform;
	
	[Header("Drag")]
	[SerializeField] private GameObject dragRootObj;
	[SerializeField] private RectTransform dragRootTransform;
	[SerializeField] private Transform dragArrowTransform;
	[SerializeField] private Transform dragFingerTransform;

	public void show(GuideTipViewData viewData) {
		var target = viewData.targetTransform;
		var tipText = viewData.text;
		var tipOnTop = viewData.tipOnTop;
		var tipHorizontalPos = viewData.tipHorizontalPos;
		this.targetTransform = target;
		var rect = target.rect;
		var rectSize = rect.size;
		
		transform.parent = viewData.parent ?? defaultParent;
		transform.SetAsLastSibling();
		
		resetDragFingerPosition();
		updateTransform(0);
		
		tipboxText.text = tipText;
		// tipHorizontalPos from -1 to 1 maps the pivot and anchor x from 1 to 0: -1 gives 1, 0
		// gives 0.5 and 1 gives 0. tipOnTop puts the pivot at the bottom and the anchor at the
		// top, so the box sits above its parent's top edge; otherwise it hangs below the bottom
		// edge.
		tipboxTransform.pivot = new Vector2(0.5f - tipHorizontalPos * 0.5f, tipOnTop ? 0 : 1);
		tipboxTransform.anchorMin = new Vector2(0.5f - tipHorizontalPos * 0.5f, tipOnTop ? 1 : 0);
		tipboxTransform.anchorMax = tipboxTransform.anchorMin;
		
		dragRootObj.SetActive(viewData.drag);
		if (viewData.drag) {
			// Each unit of dragPosition is half the target size. For example, (1,0) on a 200-wide
			// target gives an x offset of 100.
			dragRootTransform.anchoredPosition = rectSize * (viewData.dragPosition * 0.5f);
			// Vector2.Angle is unsigned, from 0 to 180, so (0,1) and (0,-1) both give 90 degrees.
			dragArrowTransform.localEulerAngles = Vector3.forward * Vector2.Angle(viewData.dragDirection, Vector2.right);
		}
	}
	
	public void hide() {
		// Once the target is cleared, update does nothing further, so rootObj is hidden here.
		this.targetTransform = null;
		rootObj.SetActive(false);
		resetDragFingerPosition();
	}

	/// <summary>
	/// 因为可能操作本身的结果是安排自己的隐藏或者显示，所以需要有一个update来检查位置
	/// </summary>
	public void update(float time) {
		// No target means hide was called or show never ran.
		if (!targetTransform) {
			return;
		}
		if (!targetTransform.gameObject.activeInHierarchy) {
			rootObj.SetActive(false);
			return;
		} else {
			rootObj.SetActive(true);
		}
		updateTransform(time);
	}
	
	private void resetDragFingerPosition() {
		dragFingerTransform.localPosition = Vector3.zero;
	}
	
	/// <summary>
	/// 更新位置和大小
	/// </summary>
	private void updateTransform(float time) {
		var globalPos = targetTransform.position;
		var rect = targetTransform.rect;
		var pivot = targetTransform.pivot;
		var rectSize = rect.size;
		var pos = globalPos;
		// Moves from the pivot to the visual centre. For example, width 100, pivot x 0 and lossy
		// scale 1 give +50.
		pos.x += rectSize.x * (0.5f - pivot.x) * targetTransform.lossyScale.x;
		pos.y += rectSize.y * (0.5f - pivot.y) * targetTransform.lossyScale.y;
		pos.z = 0;
		transform.position = pos;
		transform.localScale = Vector3.one;
		var sizeLerp = sizeCurve.Evaluate(time);
		// At curve value 0 the frame is the target size; at 1 it is the target size plus
		// sizeDelta, by default 50 more on each axis.
		frameTransform.sizeDelta = Vector2.Lerp(rectSize, rectSize + sizeDelta, sizeLerp);
		
		var rectTrans = transform as RectTransform;
		// Matching the target's size lets anchors on the tip box line up with the target's edges.
		rectTrans.sizeDelta = rectSize;
	}
}

public struct GuideTipViewData {
	public Transform parent;
	public RectTransform targetTransform;
	public string text;
	public bool tipOnTop;
	public float tipHorizontalPos;
	public bool drag;
	public Vector2 dragPosition;
	public Vector2 dragDirection;
	
	public bool isValid() {
		// Uses the UnityEngine.Object bool conversion, so it is false for null or destroyed
		// targets.
		return targetTransform;
	}
}
}
