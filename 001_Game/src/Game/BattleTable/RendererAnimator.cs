using UnityEngine;

namespace Game.BattleTable
{
    /// <summary>
    /// Colours the renderer on this object over time along a gradient.
    /// </summary>
    public class RendererAnimator : MonoBehaviour
    {
        [SerializeField]
        private Gradient _gradient = new Gradient();

        public Gradient gradient => _gradient;
    }
}
