/*
 * Serializable component describing a player action: its name, a list of integer influences, and
 * an apply-modifier flag.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets
{
    public class PlayerAction : MonoBehaviour
    {
        [SerializeField]
        public string actionName;

        [SerializeField]
        public List<int> influence = new List<int>();

        [SerializeField]
        public bool applyModifier = true;

    }
}
