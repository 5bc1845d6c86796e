/*
 * Shows one unit's name, icon, description and three prices, then unlocks the unit for gold at
 * full or rent price, or starts a store purchase. A successful gold path deducts the gold, marks
 * the unit owned, saves, notifies the other managers and closes through PurchaseCompleted.
 * IAPComplete performs only the closing steps.
 */
using UnityEngine;
using UnityEngine.UI;

public class RentPanel : MonoBehaviour {

	[SerializeField]private Text _name;
	[SerializeField]private Text _description;
	[SerializeField]private Image _icon;
	private GridSlot _unit;
	private ShopButton _shopButton;

	[SerializeField]private Text _iapPrice;
	[SerializeField]private Text _rentPrice;
	[SerializeField]private Text _goldPrice;

	public GridSlot Unit{get{return _unit;}}

	public void Show(GridSlot unit,ShopButton shopbutton)
	{
		// Null input keeps the previously shown unit and button.
		if(unit==null || shopbutton==null)
			return;
		
		_unit = unit;
		_shopButton=shopbutton;

		_name.text = _unit.Name;
		_icon.sprite = _unit.Icon;

		if (_description)
			_description.text = _unit.Description;

		if(_rentPrice)
		{
			// For example, Gold 2500 at RentCostPercent 20 gives 500; a cost of zero formats as an
			// empty string with this pattern.
			int rentCost=(int)(_unit.Gold * MainMenu.Instance.Setup.RentCostPercent / 100);
			_rentPrice.text = rentCost.ToString("#,###");
		}

		_iapPrice.text=Shop.Instance.GetOnlineProduct(_unit.IAP.Id).metadata.localizedPriceString;
		_goldPrice.text=_unit.Gold.ToString("#,###");
	}

	public void BuyGold()
	{
		if(SaveManager.Instance.Data.Gold>=_unit.Gold)
		{
			SaveManager.Instance.Data.Gold-=_unit.Gold;
			// Ownership is the Units flag at the unit's Id, so Id must index the saved array.
			SaveManager.Instance.Data.Units[_unit.Id]=true;

			SaveManager.Instance.Save();
			SocialManager.Instance.UnlockUnit();
			Shop.Instance.UnlockUpgradeUnit(_unit.Id);

			MainMenu.Instance.PlayPurchase();
			PurchaseCompleted();
		}
		else
		{
			MainMenu.Instance.ShowMessage("You don't have enough money to buy this unit.");
		}
	}

	public void RentGold()
	{
		int rentCost=(int)(_unit.Gold * MainMenu.Instance.Setup.RentCostPercent)/100;

		if (SaveManager.Instance.Data.Gold >= rentCost) {
			SaveManager.Instance.Data.Gold -= rentCost;
			SaveManager.Instance.Data.Units [_unit.Id] = true;

			SaveManager.Instance.Save ();
			SocialManager.Instance.UnlockUnit ();
			Shop.Instance.UnlockUpgradeUnit (_unit.Id);

			MainMenu.Instance.PlayPurchase ();
			PurchaseCompleted ();
		} else {
			MainMenu.Instance.ShowMessage ("You don't have enough money to rent this unit.");
		}

	}

	public void BuyIAP()
	{
		Shop.Instance.BuyProductID(_unit.IAP.Id);
	}

	public void IAPComplete()
	{

		MainMenu.Instance.PlayPurchase();
		PurchaseCompleted();
	}



	void PurchaseCompleted()
	{
		// _shopButton comes from the last Show call, so Show must run before any purchase method.
		_shopButton.Disable();
		gameObject.SetActive(false);
	}
}
