/*
 * Fills a unit's stat card from a GridSlot and shows an optional upgrade bonus on the upgraded
 * stat. It also handles press-and-hold on the card: holding for half a second makes a CanvasGroup
 * interactable, and releasing, leaving, enabling, disabling or re-running Setup turns it off
 * again. It shows and hides the stat info popup for StatHelp children, looking stats up by index
 * in the menu database. UI references are skipped when unassigned, except those noted below.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StatsDisplayer : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler {

	[SerializeField] Text _name;
	[SerializeField] Image _icon;
	[SerializeField] Text _speed;
	[SerializeField] Text _damage;
	[SerializeField] Text _rate;
	[SerializeField] Text _health;
	[SerializeField] Text _range;
	[SerializeField] Text _accuracy;
	[SerializeField] Text _knockback;
	[SerializeField] Text _areaDamage;
	[SerializeField] Text _cost;
	[SerializeField] Text _lifeSteal;
	[SerializeField] Image _epicIcon;
	[SerializeField] Image _colorableBackground;
	[SerializeField] Color _epicColor;
	[SerializeField] CanvasGroup _holdToActivate;

	[SerializeField] bool _displayStatName = true;
	
	const float _holdTimer = 0.5f;

	void OnDisable(){
		CancelHold();
	}

	void OnEnable(){
		CancelHold();
	}

	/// <summary>
	/// Serialized description of one stat, stored in the database list that ShowHelp(int) indexes.
	/// </summary>
	[System.Serializable] 	public class StatType{
		[SerializeField] string _name;
		public string Name{ get{ return _name; } }
		[SerializeField] string _description;
		public string Description{ get{ return _description; } }
		[SerializeField] Sprite _icon;
		public Sprite Icon{ get{ return _icon; } }
	}

	public void Setup(GridSlot unit, float upgradeAmount, float previousUpgrade=0){
		GridSlot.upgrade upgrade = unit.Upgrade;

		if(_name)
			_name.text = unit.Name;

		if(_icon){
			_icon.sprite = unit.Icon;
		}

		if(_cost)
			_cost.text = unit.Cost.ToString();

		if(_epicIcon)
			_epicIcon.gameObject.SetActive(unit.Epic);
		if(_colorableBackground){
			if(unit.Epic)
				_colorableBackground.color = _epicColor;
			else
				_colorableBackground.color = Color.white;
		}
		
		string speedText = "Speed: ";
		string damageText = "Damage: ";
		string healthText = "Health: ";
		string rateText = "Attack per sec: ";
		string rangeText = "Range: ";
		string accuracyText = "Accuracy: ";
		string knockbackText = "Knockback: ";
		
		string areaDamage = "Area Damage: ";
		
		// With names off, only the numbers are shown.
		if (!_displayStatName)
		{
			knockbackText = accuracyText =  rangeText = rateText = healthText= damageText = speedText = areaDamage = string.Empty;	
		}
		
		if(_speed){
			// Only the stat matching the unit's upgrade adds previousUpgrade to the base value and
			// appends the bonus. For example, lives 10, previousUpgrade 2 and upgradeAmount 1.3
			// give "Health: 12 + 2", with the bonus coloured.
			if(upgrade == GridSlot.upgrade.Speed){
				_speed.text = speedText+(previousUpgrade+unit.speed);
				_speed.text += UpgradeText(upgradeAmount);
			}else
				_speed.text = speedText+unit.speed;
		}

		if(_damage){
			if(upgrade == GridSlot.upgrade.Attack){
				_damage.text = damageText+(previousUpgrade+unit.totalDamage);
				_damage.text += UpgradeText(upgradeAmount);
			}else 
				_damage.text = damageText+unit.totalDamage;
		}

		if(_health){
			if(upgrade == GridSlot.upgrade.Health){
				_health.text =  healthText+(previousUpgrade+unit.lives);
				_health.text += UpgradeText(upgradeAmount);
			}else
				_health.text = healthText+unit.lives;
		}

		if(_rate){
			// Shown as attacks per second, computed from the interval; a shootRate of 0.5 gives
			// 2.00. _range and _accuracy are written here without checks, so they must be assigned
			// whenever _rate is.
			float rate = 1f / unit.shootRate;
			_rate.text = rateText +rate.ToString("0.00");
			_range.text = rangeText+unit.range;
			// Converts the aim error margin to a percentage; a margin of 0.02 shows (0.1 - 0.02) *
			// 1000 = 80%.
			_accuracy.text = accuracyText+((0.1f - unit.accuracyMarginError) * 1000f).ToString("G7")+"%";

			if(_knockback){
				// Optional stats with a value of zero hide their whole parent row instead of
				// showing 0.
				if(unit.knockBackForce > 0){
					_knockback.text = knockbackText+unit.knockBackForce;
					_knockback.transform.parent.gameObject.SetActive(true);
				}
				else
					_knockback.transform.parent.gameObject.SetActive(false);
			}
		}

		if(_areaDamage)
		{
			if(unit.areaDamage > 0f)
			{
				_areaDamage.text = areaDamage+unit.areaDamage;
				_areaDamage.transform.parent.gameObject.SetActive(true);
			}else
				_areaDamage.transform.parent.gameObject.SetActive(false);
		}
		
		if(_lifeSteal)
		{
			if(unit.LifeSteal > 0f)
			{
				// Life steal is a fraction, so 0.25 shows as 25%.
				_lifeSteal.text = (unit.LifeSteal * 100.0f).ToString("G7")+"%";
				_lifeSteal.transform.parent.gameObject.SetActive(true);
			}
			else
				_lifeSteal.transform.parent.gameObject.SetActive(false);
		}

		CancelHold();
	}

	/// <summary>
	/// Rounds the bonus up and wraps it in a rich-text colour tag. Zero or negative amounts add
	/// nothing.
	/// </summary>
	string UpgradeText(float amount){
		if(amount > 0)
			return " <color=#FF00AEFF> + "+Mathf.Ceil(amount)+"</color>";
		else
			return string.Empty;
	}

	public void Hold(){
		if(!_holdToActivate)
			return;
		StopAllCoroutines();
		StartCoroutine(hold());
	}

	IEnumerator hold(){
		// WaitForSeconds uses scaled time, so the delay stretches or stalls with Time.timeScale.
		yield return new WaitForSeconds(_holdTimer);

		_holdToActivate.interactable = true;
		_holdToActivate.blocksRaycasts = true;
	}

	public void CancelHold(){
		if(!_holdToActivate)
			return;
		StopAllCoroutines();

		_holdToActivate.interactable = false;
		_holdToActivate.blocksRaycasts = false;
	}

	public void ShowHelp(int type){
		// Indexes the database stat list with the value StatHelp passes, so that value must be a
		// valid index.
		StatType stat = MainMenu.Instance.Setup.Database.Stats[type];
		ShowHelp(stat);
	}

	public void ShowHelp(StatType stat){
		string statName = stat.Name;
		string statDescription = stat.Description;
		Sprite icon = stat.Icon;

		MainMenu.Instance.StatInfoPopup.Show(statName, statDescription, icon);
	}

	public void HideHelp(){
		MainMenu.Instance.StatInfoPopup.Hide();
	}

	public void OnPointerDown (PointerEventData eventData){
		Hold();
	}

	public void OnPointerUp (PointerEventData eventData){
		CancelHold();
	}

	public void OnPointerExit (PointerEventData eventData){
		CancelHold();
	}
}
