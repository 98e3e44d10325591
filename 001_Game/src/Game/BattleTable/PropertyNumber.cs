/*
 * Displays a numeric stat as TextMeshPro text with an exposed Animator, tinting it white, green or
 * red through a RendererController instead of the text's own color.
 */
using TMPro;
using UI;
using UnityEngine;

namespace Game.BattleTable
{
public class PropertyNumber : MonoBehaviour
{
	[SerializeField]
	private Animator _animator;

	[SerializeField]
	private TextMeshPro _text;

	[SerializeField]
	private RendererController _meshRendererController;

	/// <summary>
	/// These tint colors are serialized, so the defaults apply only unless overridden in the
	/// Inspector.
	/// </summary>
	[SerializeField]
	private Color _whiteColor = Color.white;

	[SerializeField]
	private Color _greenColor = Color.green;

	[SerializeField]
	private Color _redColor = Color.red;

	public Animator animator => _animator;

	public string text
	{
		get
		{
			return _text.text;
		}
		set
		{
			_text.text = value;
		}
	}

	public void setTextColor(PropertyNumberColor color)
	{
		switch (color)
		{
		case PropertyNumberColor.Green:
			setTextGreen();
			break;
		case PropertyNumberColor.Red:
			setTextRed();
			break;
		// Any value other than Green or Red, including White, uses the white color.
		default:
			setTextWhite();
			break;
		}
	}

	private void setTextWhite()
	{
		_meshRendererController.color = _whiteColor;
	}

	private void setTextGreen()
	{
		_meshRendererController.color = _greenColor;
	}

	private void setTextRed()
	{
		_meshRendererController.color = _redColor;
	}
}
}
