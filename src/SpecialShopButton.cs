/*
 * One shop entry for a special item, bought once with gold and then equippable for the match.
 * Setup takes a locked flag, the inverse of ownership, and shows the price and buy button only
 * while locked; Buy re-runs it as unlocked.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpecialShopButton : MonoBehaviour
{
    private int _id;
    private GameDatabase.SpecialItem _special;

    [SerializeField]
    private Image _icon;
    [SerializeField]
    private Text _name;
    [SerializeField]
    private Text _description;
    [SerializeField]
    private Text _price;
    [SerializeField]
    private Button _buyButton;
    private int _gold;
    private GameDatabase.SpecialItem _specialItem;
    private bool _unlocked;
    [SerializeField]
    private SpecialShopButton _currentSpecialIndicator;

    public void Setup(GameDatabase.SpecialItem special, bool locked, int id)
    {
        _id = id;
        _specialItem = special;
        _unlocked = !locked;
        _gold = special.Gold;
        _special = special;
        _icon.sprite = special.Icon;
        _name.text = special.Name;
        if (_description)
        {
            _description.text = special.Description;
        }

        if (locked && _price)
        {
            _price.text = special.Gold.ToString("#,###");
        }

        if (_buyButton)
        {
            _buyButton.gameObject.SetActive(locked);
        }
    }

    public void Buy()
    {
        // Only a price above the balance fails, so an exact balance buys it.
        if (_gold > SaveManager.Instance.Data.Gold)
        {
            MainMenu.Instance.ShowMessage("You don't have enough money to buy this Special.");
        } else
        {
            SaveManager.Instance.Data.Gold -= _gold;
            SaveManager.Instance.Data.Specials[_id] = true;
            SaveManager.Instance.Save();
            Setup(_specialItem, false, _id);
            MainMenu.Instance.PlayPurchase();
        }
    }

    public void Equip()
    {
        if (!_unlocked)
        {
            return;
        }

        // Stored on the static match settings, so the choice is read wherever GameDatabase.Match
        // is used; the indicator button is then redrawn with this special.
        GameDatabase.Match.SpecialA = _special.Special;
        if (_currentSpecialIndicator)
        {
            _currentSpecialIndicator.Setup(_special, false, _id);
        }
    }
}
