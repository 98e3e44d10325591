using UnityEngine;

namespace Game.BattleTable
{
    /// <summary>
    /// The arrow drawn while a target is chosen: it stands at its start, faces its end, and its
    /// length on z is the distance between them.
    /// </summary>
    public class AttackArrow : MonoBehaviour
    {
        public void setActive(bool value)
        {
            base.gameObject.SetActive(value);
        }

        /// <summary>
        /// Draws the arrow between two table positions.
        /// </summary>
        public void connect(BattleTableManager table, Vector3 from, Vector3 to)
        {
            Vector3 start = table.TableToWorldPosition(from);
            Vector3 end = table.TableToWorldPosition(to);
            transform.position = start;
            if (end != start)
                transform.forward = end - start;
            Vector3 scale = transform.localScale;
            scale.z = Vector3.Distance(start, end);
            transform.localScale = scale;
        }
    }
}
