/*
 * Plays sound effects at volume 1 through the SEManager found for this component, either by the
 * serialized name or by a given clip; if no manager is found, nothing plays.
 */
using BJSYGameCore;
using UnityEngine;

namespace Game
{
    public class SEPlayer : MonoBehaviour
    {
        [SerializeField]
        private string se_name;

        public void Play()
        {
            PlaySE(se_name);
        }

        public void PlaySE(string name)
        {
            var sem = InstanceFinder.findInstance<SEManager>(this);
            sem?.PlaySE(name, 1f);
        }

        public void PlaySE(AudioClip clip)
        {
            var sem = InstanceFinder.findInstance<SEManager>(this);
            sem?.playSE(clip, null, 1f, false, 0f);
        }
    }
}
