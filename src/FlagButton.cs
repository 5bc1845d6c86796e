/*
 * Button that shows one flag icon and, on Press, passes its flag index to MainMenu.SetFlag.
 */
using UnityEngine;

public class FlagButton : MonoBehaviour
{
    int _id;
    Sprite _icon;

    public void Setup(int id, Sprite icon)
    {
        _id = id;
        _icon = icon;

        GetComponent<UnityEngine.UI.Image>().sprite = icon;
    }

    public void Press()
    {
        MainMenu.Instance.SetFlag(_id);
    }
}
