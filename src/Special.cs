/*
 * Holds a special's icon and spawn offset as read-only properties.
 */
using UnityEngine;

public class Special : MonoBehaviour
{
    [SerializeField]
    private Sprite _icon;
    [SerializeField]
    private Vector3 _spawnOffset;
    public Sprite Icon { get { return _icon; } }
    public Vector3 SpawnOffset { get { return _spawnOffset; } }
}
