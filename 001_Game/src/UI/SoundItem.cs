/*
 * Row view for one sound, with a main button, a play button and a delete button. `Awake` wires
 * each button to the single `onClick` event, passing this row and a `Buttons` value that tells
 * listeners which one was pressed. `updateView` shows the image when a sprite is given and the
 * line object otherwise.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
namespace UI {
    public class SoundItem : MonoBehaviour {
        [SerializeField]
        private Button _button;
        [SerializeField]
        private Button _playButton;
        [SerializeField]
        private Button _deleteButton;
        [SerializeField]
        private Image _image;
        [SerializeField]
        private GameObject _line;

        private bool _interactable = true;
        public event Action<SoundItem, Buttons> onClick;

        /// <summary>
        /// Only the main button is enabled or disabled; the play and delete buttons keep their own
        /// state.
        /// </summary>
        public bool interactable {
            get => _interactable;
            set {
                _interactable = value;
                _button.interactable = _interactable;
            }
        }

        public void updateView( Sprite sprite ) {
            // The sprite converts to bool through Unity's object rule, so a null sprite hides the
            // image and shows `_line`.
            _image.gameObject.SetActive( sprite );
            _image.sprite = sprite;
            _line.gameObject.SetActive( !sprite );
        }

        private void Awake() {
            _button.onClick.AddListener( () => {
                onClick?.Invoke( this , Buttons.Sound );
            } );
            
            _playButton.onClick.AddListener( () => {
                onClick?.Invoke( this , Buttons.Play );
            } );
            
            _deleteButton.onClick.AddListener( () => {
                onClick?.Invoke( this , Buttons.Delete );
            } );
        }

        public enum Buttons {
            Sound,
            Play,
            Delete,
        }

    }
}
