using UnityEngine;

namespace QUAROBEX
{
    /// <summary>
    /// Marks a map button (home, store, more games); the map reaches its GameObject and Transform.
    /// </summary>
    public class UIEffect : MonoBehaviour
    {
    }
}
