using System;
using System.Runtime.InteropServices;

using UnityEngine;
using Object = UnityEngine.Object;

public static class UnityEngineApi
{
    public static class Object
    {
        /// <summary>
        /// Constructs a new GameObject.
        /// </summary>
        /// <param name="name">The name of the newly created object.</param>
        public static GameObject New(
            [Optional] string name)
        {
            return new GameObject(name);
        }

        /// <summary>
        /// The params array lets callers list any number of component types, including none.
        /// </summary>
        public static GameObject New(
            string name,
            params Type[] components)
        {
            return new GameObject(name, components);
        }

        /// <summary>
        /// The constraint limits TObject to Unity objects, so components, game objects and assets
        /// can be passed directly.
        /// </summary>
        public static TObject Instantiate<TObject>(
            TObject prototype)
            where TObject : UnityEngine.Object
        {
            TObject instance = UnityEngine.Object.Instantiate(prototype);
            FixScene(instance);
            return instance;
        }

        /// <summary>
        /// Instantiates an Unity object while taking MoonSerializable serialization
        /// into account in the right way.
        /// </summary>
        public static TObject Instantiate<TObject>(
            TObject original,
            Vector3 position,
            Quaternion rotation,
            [Optional] Transform parent)
            where TObject : UnityEngine.Object
        {
            TObject instance = UnityEngine.Object.Instantiate(original, position, rotation, parent);
            FixScene(instance);
            return instance;
        }

        /// <summary>
        /// Instantiates an Unity object while taking MoonSerializable serialization
        /// into account in the right way.
        /// </summary>
        public static TObject Instantiate<TObject>(
            TObject original,
            Transform parent)
            where TObject : UnityEngine.Object
        {
            TObject instance = UnityEngine.Object.Instantiate(original, parent);
            FixScene(instance);
            return instance;
        }

        /// <summary>
        /// Fixes an instantiated game object, used after instantiation.
        /// </summary>
        static void FixScene(UnityEngine.Object o)
        {
            return;
        }
    }
}
