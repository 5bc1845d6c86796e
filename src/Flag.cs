/*
 * A flag that follows its owner character. Setup copies a sprite's pixels into a new texture on
 * the flag mesh. Update places the flag at the owner's FlagHolder, or 5 units above the owner when
 * there is no holder.
 */
using UnityEngine;

public class Flag : MonoBehaviour
{
    [SerializeField]
    private MeshRenderer _flag;
    private Character _owner;
    private Transform _transform;

    private void Awake()
    {
        _transform = transform;
    }

    public void Setup(Sprite image, Character owner)
    {
        _owner = owner;
        if (image)
        {
            Texture2D texture = new Texture2D((int)image.rect.width, (int)image.rect.height);
            // GetPixels needs the sprite's texture to be readable. Reading .material gives this
            // renderer its own material instance.
            Color[] pixels = image.texture.GetPixels((int)image.textureRect.x, (int)image.textureRect.y, (int)image.textureRect.width, (int)image.textureRect.height);
            texture.SetPixels(pixels);
            texture.Apply();
            _flag.material.mainTexture = texture;
        }
    }

    private void Update()
    {
        // Once the owner is gone, the flag stays where it last was.
        if (_owner)
        {
            if (_owner.FlagHolder)
            {
                _transform.position = _owner.FlagHolder.position;
                _transform.rotation = _owner.FlagHolder.rotation;
            }
            else
            {
                _transform.position = _owner.Position + Vector3.up * 5f;
            }
        }
    }
}
