/*
 * Pushes float material properties listed in the Inspector onto this object's UI `Graphic`
 * material every frame; because it runs in edit mode too, the changes show without entering Play
 * mode.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Graphic))]
    public class GraphicMaterialController : MonoBehaviour
    {
        [SerializeField]
        private List<MatPropData> _matPropList = new List<MatPropData>();

        private Graphic _graphic;

        /// <summary>
        /// Lazily caches the `Graphic`; `RequireComponent` ensures one exists on this object.
        /// </summary>
        private Graphic graphic
        {
            get
            {
                if (_graphic == null)
                    _graphic = GetComponent<Graphic>();
                return _graphic;
            }
        }

        protected void Update()
        {
            foreach (var data in _matPropList)
            {
                graphic.material.SetFloat(data.name, data.floatValue);
            }
        }

        [System.Serializable]
        private struct MatPropData
        {
            public string name;
            public float floatValue;
        }
    }
}
