/*
 * Fills one shop entry's icon, gold, bonus and price labels in Setup, then hands a purchase to
 * Shop by numeric id (Buy) or by product string (BuyStringId).
 */
using UnityEngine;
using UnityEngine.UI;

public class IAPButton : MonoBehaviour {

	private int _id;
	private string _idString;


	[SerializeField]Image _icon;
	[SerializeField]Text _gold;
	[SerializeField]Text _bonus;
	[SerializeField]Text _price;


	public void Setup (int id,Sprite icon, int gold, string price,decimal bonus,string idstring="") {
		_id=id;

		if(_icon)
		{
			_icon.sprite=icon;
		}

		if(_gold)
		{
			if(gold>0)
			_gold.text=gold.ToString("#,###");
			else
				_gold.gameObject.SetActive(false);
		}
		
		// An empty idstring leaves any earlier string id in place.
		if(!string.IsNullOrEmpty(idstring))
		{
			_idString=idstring;
		}
		
		if(_bonus)
		{
			if(bonus<=0)
			{
				_bonus.gameObject.SetActive(false);
			}else
			{
				// Floors the bonus, so 12.7 shows as "12% BONUS".
				_bonus.text=System.Math.Floor(bonus) +"% BONUS";
			}
		}

		if(_price)
		{
			_price.text=price;
		}
	}
	

	public void Buy()
	{
		Shop.Instance.BuyConsumable(_id);
	}

	public void BuyStringId()
	{
		if(!string.IsNullOrEmpty(_idString))
		{
			Shop.Instance.BuyProductID(_idString);
		}
	}
}
