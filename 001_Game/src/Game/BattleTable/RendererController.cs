using UnityEngine;

namespace Game.BattleTable
{
    /// <summary>
    /// Holds the colour of the renderer on this object.
    /// </summary>
    public class RendererController : MonoBehaviour
    {
        [SerializeField]
        private Color _color = Color.white;

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }
    }
}
