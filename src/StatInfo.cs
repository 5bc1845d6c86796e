/*
 * Popup that activates itself and fills in a title, description and icon when shown, and
 * deactivates itself when hidden; MainMenu hides it at start.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatInfo : MonoBehaviour
{
    [SerializeField] Text _title;
    [SerializeField] Text _description;
    [SerializeField] Image _icon;

    public void Show(string title, string description, Sprite icon)
    {
        gameObject.SetActive(true);

        _title.text = title;
        _description.text = description;
        _icon.sprite = icon;
    }

    public void Hide() 
    {
        gameObject.SetActive(false);
    }
}
