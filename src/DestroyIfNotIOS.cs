/*
 * Destroys its own game object as soon as Start runs, with no condition.
 */
using UnityEngine;

public class DestroyIfNotIOS : MonoBehaviour
{
    void Start()
    {
        Destroy(gameObject);
    }
}
