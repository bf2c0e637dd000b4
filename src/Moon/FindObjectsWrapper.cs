/*
 * Wraps Unity's object lookups: FindObjectsOfType covers loaded, active scene objects, while
 * Resources.FindObjectsOfTypeAll also returns inactive objects and assets.
 * FindSceneObjectOfTypeFast instead walks the hierarchy under the GameObject named to_delete and
 * searches only the subtree whose parent is named __internal_game. ResetStatics and
 * HierarchyChanged both just clear the name cache.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Moon {
    public static class FindObjectsWrapper {
        private static Dictionary<string, GameObject>
            m_findObjectsCache = new Dictionary<string, GameObject>();

        public static UnityEngine.Object[] FindObjectsOfType(Type t, bool runtimeOk = false) {
            return UnityEngine.Object.FindObjectsOfType(t);
        }

        public static T[] FindObjectsOfType<T>(bool runtimeOk = false) where T : UnityEngine.Object {
            return UnityEngine.Object.FindObjectsOfType<T>();
        }

        public static UnityEngine.Object[] FindObjectsOfTypeAll(Type t, bool runtimeOk = false) {
            return Resources.FindObjectsOfTypeAll(t);
        }

        public static T[] FindObjectsOfTypeAll<T>(bool runtimeOk = false) where T : UnityEngine.Object {
            return Resources.FindObjectsOfTypeAll<T>();
        }

        public static T[] FindObjectsOfTypeAllFast<T>() where T : UnityEngine.Object {
            return FindObjectsWrapper.FindObjectsOfTypeAll<T>();
        }

        public static T FindSceneObjectOfTypeFast<T>() where T : UnityEngine.Object {
            return CollectSceneObjectRecursively<T>(GameObject.Find("to_delete").transform);
        }

        public static GameObject Find(string name) {
            return GameObject.Find(name);
        }

        public static void ResetStatics() {
            m_findObjectsCache.Clear();
        }

        public static void HierarchyChanged() {
            ResetStatics();
        }

        /// <summary>
        /// Adds this transform's component, if any, then recurses into the children, giving results
        /// in depth-first preorder.
        /// </summary>
        private static void CollectObjectsRecursively<T>(Transform trans, List<T> result) where T : UnityEngine.Object {
            T component = trans.GetComponent<T>();
            if (component != null) {
                result.Add(component);
            }
            foreach (Transform child in trans) {
                CollectObjectsRecursively<T>(child, result);
            }
        }

        private static T CollectSceneObjectRecursively<T>(Transform trans) where T : UnityEngine.Object {
            // Stops at the first transform, in depth-first child order, directly under
            // __internal_game; GetComponentInChildren then checks it and its descendants.
            if (trans.parent != null && trans.parent.name == "__internal_game")
            {
                return trans.GetComponentInChildren<T>();
            }
            foreach (Transform child in trans) {
                T t = CollectSceneObjectRecursively<T>(child);
                if (t != null) {
                    return t;
                }
            }
            // Null when no matching subtree holds a T, which lets the caller's loop try the next
            // sibling.
            return default(T);
        }
    }
}
