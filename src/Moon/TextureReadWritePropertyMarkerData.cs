/*
 * Asset type that the editor's create menu can make; it stores nothing but a list of textures.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Moon
{
    [CreateAssetMenu( fileName = "new TextureReadWritePropertyMarkerData", menuName = "ScriptableObjects/TextureReadWritePropertyMarkerData" )] 
    public class TextureReadWritePropertyMarkerData : ScriptableObject
    {
        public List<Texture> Textures;
    }
}
