/*
 * An empty MonoBehaviour with no fields or methods, so it adds no behaviour of its own.
 */
using UnityEngine;

namespace Environment
{
    public class Ground : MonoBehaviour
    {
    }
}
