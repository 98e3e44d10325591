/*
 * Drives the horizontal size of its own RectTransform so a dropdown list takes its content's
 * preferred width, clamped between a minimum and a maximum. Each bound is either absolute or an
 * offset added to the parent's anchored width, and a negative value means no bound. The property
 * setters recompute at once, while the Unity callbacks only set a dirty flag that Update consumes,
 * so there is at most one recompute per frame. The minimum is also written into a LayoutElement
 * kept as the content's last child, so the content's own layout is at least that wide.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI {
[ExecuteAlways]
[RequireComponent(typeof(RectTransform))]
public class DropdownListSizeController : MonoBehaviour, ILayoutSelfController {
	public RectTransform rectTransform {
		get {
			if (!_rectTrans)
				_rectTrans = transform as RectTransform;
			return _rectTrans;
		}
	}
	public float minWidth {
		get { return _minWidth; }
		set {
			_minWidth = value;
			updateRectTransform();
		}
	}
	public bool minWidthRelative {
		get { return _minWidthRelative; }
		set {
			_minWidthRelative = value;
			updateRectTransform();
		}
	}
	public float maxWidth {
		get { return _maxWidth; }
		set {
			_maxWidth = value;
			updateRectTransform();
		}
	}
	public bool maxWidthRelative {
		get { return _maxWidthRelative; }
		set {
			_maxWidthRelative = value;
			updateRectTransform();
		}
	}
	
	/// <summary>
	/// The default of -1 leaves the bound unset: updateRectTransform only applies values that are 0
	/// or more.
	/// </summary>
	[SerializeField] private float _minWidth = -1.0f;
	[SerializeField] private float _maxWidth = -1.0f;
	[SerializeField] private bool _minWidthRelative = false;
	[SerializeField] private bool _maxWidthRelative = false;
	[SerializeField] private RectTransform _content;
	[SerializeField] private LayoutElement _minObjElement;
	
	/// <summary>
	/// Marks sizeDelta.x as driven by this component while it is enabled. It is released in
	/// OnDisable.
	/// </summary>
	private DrivenRectTransformTracker m_Tracker;
	private RectTransform _rectTrans;
	private bool _dirty;
	
	public void setDirty() {
		_dirty = true;
	}
		
	public void updateRectTransform() {
		// Clearing before adding means the driven entry is registered only once, even though this
		// runs many times.
		m_Tracker.Clear();
		m_Tracker.Add(this, rectTransform, DrivenTransformProperties.SizeDeltaX);
		var anchorMinX = rectTransform.anchorMin.x;
		var anchorMaxX = rectTransform.anchorMax.x;
		// Gives the parent's width times the anchor span. For example, a 400-wide parent with
		// anchors from 0.25 to 0.75 gives 200. A relative minWidth of 10 would then give a minimum
		// of 210.
		var parentWidth = GetParentSize().x * (anchorMaxX - anchorMinX);
		var min = 0.0f;
		var max = float.MaxValue;
		if (this.minWidth >= 0) {
			min = minWidthRelative ? minWidth + parentWidth : minWidth;
		}
		if (this.maxWidth >= 0) {
			max = maxWidthRelative ? maxWidth + parentWidth : maxWidth;
		}
		// Caps the minimum at the maximum so Clamp never receives min greater than max. For
		// example, min 300 and max 250 give 250.
		min = Mathf.Min(min, max);
		setMinWidth(min);
		
		// Without content, the list falls back to the parent's anchored width, still clamped.
		var width = parentWidth;
		if (_content) {
			// Rebuilding first makes the preferred width include the LayoutElement minimum that
			// was just set.
			LayoutRebuilder.ForceRebuildLayoutImmediate(_content);
			width = LayoutUtility.GetPreferredWidth(_content);
		}
		width = Mathf.Clamp(width, min, max);
		rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
	}
	
	#region Monobehaviour
	protected void OnRectTransformDimensionsChange()
	{
		setDirty();
	}
	protected void OnTransformParentChanged()
	{
		setDirty();
	}
	protected void OnEnable()
	{
		setDirty();
	}
	protected void OnDisable()
	{
		// Releases the driven sizeDelta.x and asks the layout system to recompute the size itself.
		m_Tracker.Clear();
		LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
	}
	private void Update() {
		if (_dirty) {
			_dirty = false;
			updateRectTransform();
		}
		
		if (_minObjElement) {
			// Moves the minimum-width element back to the end each frame, in case items were added
			// after it.
			_minObjElement.transform.SetAsLastSibling();
		}
	}
	#endregion
	
	#region ILayoutSelfController
	/// <summary>
	/// Empty because sizing is done in updateRectTransform from Update, not during the layout pass.
	/// </summary>
	void ILayoutController.SetLayoutHorizontal() {}

	void ILayoutController.SetLayoutVertical() {}
	#endregion
	
	private void setMinWidth(float min) {
		// With neither content nor an existing element, there is nowhere to apply the minimum.
		if (!_content && !_minObjElement) {
			return;
		}
		
		if (!_minObjElement) {
			// Creates the element lazily under _content the first time a minimum is applied.
			var obj = new GameObject("MinWidth");
			_minObjElement = obj.AddComponent<LayoutElement>();
			obj.transform.parent = _content;
		}
		_minObjElement.minWidth = min;
		_minObjElement.transform.SetAsLastSibling();
	}
	
	private Vector2 GetParentSize()
    {
        RectTransform parent = transform.parent as RectTransform;
        // If the parent is not a RectTransform, the size is zero, so relative bounds behave like
        // absolute ones.
        if (!parent)
            return Vector2.zero;
        return parent.rect.size;
    }
}
}
