using UnityEngine;

public class Flag : MonoBehaviour
{
    [SerializeField]
    private MeshRenderer _flag;
    private Character _owner;
    private Transform _transform;

    private void Awake()
    {
        this._transform = base.transform;
    }

    public void Setup(Sprite image, Character owner)
    {
        this._owner = owner;
        if (image)
        {
            Texture2D texture = new Texture2D((int)image.rect.width, (int)image.rect.height);
            Color[] pixels = image.texture.GetPixels((int)image.textureRect.x, (int)image.textureRect.y, (int)image.textureRect.width, (int)image.textureRect.height);
            texture.SetPixels(pixels);
            texture.Apply();
            this._flag.material.mainTexture = texture;
        }
    }

    private void Update()
    {
        if (this._owner)
        {
            if (this._owner.FlagHolder)
            {
                this._transform.position = this._owner.FlagHolder.position;
                this._transform.rotation = this._owner.FlagHolder.rotation;
            }
            else
            {
                this._transform.position = this._owner.Position + Vector3.up * 5f;
            }
        }
    }
}
