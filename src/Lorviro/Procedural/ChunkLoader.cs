/*
 * Declares an empty component with only a parameterless constructor.
 */
using UnityEngine;

namespace Lorviro.Procedural
{
    public class ChunkLoader : MonoBehaviour
    {
        public ChunkLoader() { }
    }
}
