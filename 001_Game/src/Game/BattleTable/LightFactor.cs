using UnityEngine;

namespace Game.BattleTable
{
    /// <summary>
    /// Dims the table's lights: their intensity follows targetIntensity (0 dark, 1 full).
    /// </summary>
    public class LightFactor : MonoBehaviour
    {
        public float targetIntensity { get; set; }
    }
}
