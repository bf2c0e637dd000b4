/*
 * Forwards Unity's collision enter, stay and exit callbacks to public delegate fields, so other
 * code can react to this object's collisions.
 */
using System;
using UnityEngine;

namespace Moon {
    public class CollisionEventHandler : MonoBehaviour {
        public Action<Collision> CollisionEnterEvent = _ => { };
        public Action<Collision> CollisionStayEvent = _ => { };
        public Action<Collision> CollisionExitEvent = _ => { };

        protected void OnCollisionEnter(Collision collision) {
            // The fields start as no-op lambdas, but they are public and can be set to null, which
            // this check skips.
            if (CollisionEnterEvent != null) {
                CollisionEnterEvent(collision);
            }
        }

        protected void OnCollisionStay(Collision collision) {
            if (CollisionStayEvent != null) {
                CollisionStayEvent(collision);
            }
        }

        protected void OnCollisionExit(Collision collision) {
            if (CollisionExitEvent != null) {
                CollisionExitEvent(collision);
            }
        }
    }
}
