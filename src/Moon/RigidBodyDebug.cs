/*
 * Component holding two inspector toggles, for tracking call stacks and for logging; it has no
 * logic.
 */
using UnityEngine;

namespace Moon
{
    public class RigidBodyDebug : MonoBehaviour
    {
        public bool TrackCallstacks;
        public bool LogInfos;
    }
}
