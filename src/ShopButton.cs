/*
 * Shows one unit in the shop and unlocks it either for gold through Buy or when Shop raises
 * onUnitBought for the unit's real-money product. Setup always unsubscribes first and subscribes
 * again only while locked, so repeated setups never add a second handler and an unlocked button
 * stops listening. Both unlock paths mark the save slot, save, report achievements, redraw the
 * button as unlocked and ask Shop to add the unit's upgrade button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ShopButton : MonoBehaviour, IPointerDownHandler
{
    private GridSlot _unit;
    private int _id;
    private bool _unlocked;

    [SerializeField]
    private Image _icon;
    [SerializeField]
    private Text _name;
    [SerializeField]
    private Text _price;
    [SerializeField]
    private Button _buyButton;
    [SerializeField]
    private StatsDisplayer _stats;

    public GridSlot Unit { get
        {
            return _unit;
        }
    }

	public void Setup(int id, GridSlot unit, bool unlocked)
    {
        _id = id;
        _unit = unit;
        _unlocked = unlocked;
        Shop.Instance.onUnitBought -= Shop_onUnitBought;
        _icon.sprite = unit.Icon;
        _name.text = unit.Name;
        if (!_unlocked)
        {
            if (_price)
            {
                // The "#,###" format adds group separators, e.g. 12500 shows as 12,500, and a
                // price of 0 shows as an empty string.
                _price.text = unit.Gold.ToString("#,###");
            }
            Shop.Instance.onUnitBought += Shop_onUnitBought;
        }
        _stats.Setup(unit, 0, 0);
        _buyButton.gameObject.SetActive(!_unlocked);
    }

    public void Buy()
    {
        // A balance equal to the price is enough; e.g. 800 gold buys an 800-gold unit, leaving 0.
        if (SaveManager.Instance.Data.Gold >= _unit.Gold)
        {
            SaveManager.Instance.Data.Gold -= _unit.Gold;
            SaveManager.Instance.Data.Units[_id] = true;
            SaveManager.Instance.Save();
            SocialManager.Instance.UnlockUnit();
            Setup(_id, _unit, true);
            Shop.Instance.UnlockUpgradeUnit(_id);
            MainMenu.Instance.PlayPurchase();
        } else
        {
            MainMenu.Instance.ShowMessage("You don't have enough money to buy this unit.");
        }
    }

    public void Options()
    {
        MainMenu.Instance.OpenRentPanel(_unit, this);
    }

    public void Disable()
    {
        _buyButton.gameObject.SetActive(false);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (_stats)
        {
            _stats.Hold();
        }
    }

    void Shop_onUnitBought(GridSlot unit)
    {
        // Every locked button receives each event, so only the one holding the same unit object
        // acts.
        if(unit != Unit)
        {
            return;
        }
        SaveManager.Instance.Data.Units[_id] = true;
        SaveManager.Instance.Save();
        SocialManager.Instance.UnlockUnit();
        Setup(_id, _unit, true);
        Shop.Instance.UnlockUpgradeUnit(_id);


    }
}
