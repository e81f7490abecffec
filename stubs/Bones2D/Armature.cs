// Stand-in for Bones2D (Bones2D.Armature): records the texture put on each named sprite-mesh slot.
using System.Collections.Generic;
using UnityEngine;

namespace Bones2D
{
    public class Armature : MonoBehaviour
    {
        public Dictionary<string, Texture2D> slotTextures = new Dictionary<string, Texture2D>();

        public void ChangeSpriteMesh(string slotName, Texture2D texture, Material material = null, bool resetSize = false)
        {
            slotTextures[slotName] = texture;
        }
    }
}
