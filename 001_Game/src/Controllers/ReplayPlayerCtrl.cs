/*
 * Unity component that only holds a serialized reference to the replay player panel.
 */
using Game;
using MukioI18n;
using NitoriNetwork.Common;
using UI;
using UnityEngine;
using TouhouCardEngine;
using TouhouHeartstone;

namespace Controllers {
    public class ReplayPlayerCtrl : MonoBehaviour {
        [SerializeField]
        private ReplayPlayerPanel _ui = default;
    }
}
