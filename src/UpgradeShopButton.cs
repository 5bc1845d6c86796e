/*
 * Shows and sells the next upgrade for a unit's one upgradeable stat, attack, health or speed.
 * Setup reads that stat's level tables from the database: the next level's percentage gives the
 * preview increase, a sum over levels gives the running total, and another percentage of the
 * unit's gold price gives the cost. Buy raises the saved level and calls Setup again with it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeShopButton : MonoBehaviour
{
    private int _id;
    private int _price;
    private GridSlot _slot;

    [SerializeField]
    private Image _icon;
    [SerializeField]
    private Text _name;
    [SerializeField]
    private Text _upgradeLevelText;
    [SerializeField]
    private Text _upgradeAmountText;
    [SerializeField]
    private GameObject[] _upgradeStars;
    [SerializeField]
    private Text _upgradePriceText;
    [SerializeField]
    private Button _buyButton;

    public GridSlot Unit
    {
        get
        {
            return _slot;
        }
    }

    public void Setup(int id, GridSlot unit, int level)
    {
        _slot = unit;
        var upgradeLevel = 0;
        var upgradeTotal = 0;
        var upgradePriceLevel = 0;
        var upgradeAmount = 0f;
        var stat = 0f;
       
        if (unit.Upgrade == GridSlot.upgrade.Attack)
        {
            // Level and Gold are read at level + 1, the upgrade on offer; e.g. at saved level 0
            // the entries for 1 are shown.
            upgradeLevel = MainMenu.Instance.Database.AttackLevels.Level(level + 1);
            // Each level's share is rounded up separately for levels 0 through level; e.g.
            // percentages 0 and 10 on 35 damage give 0 + 4 = 4.
            for (int i = 0; i < level + 1; i++)
            {
                var amount = Mathf.CeilToInt((MainMenu.Instance.Database.AttackLevels.Level(i) / 100f) * unit.damage);
                upgradeTotal += amount;
            }
            upgradePriceLevel = MainMenu.Instance.Database.AttackLevels.Gold(level + 1);
            stat = unit.damage;
        }
        else if (unit.Upgrade == GridSlot.upgrade.Health)
        {
            upgradeLevel = MainMenu.Instance.Database.HealthLevels.Level(level + 1);
            upgradePriceLevel = MainMenu.Instance.Database.HealthLevels.Gold(level + 1);
            for (int i = 0; i < level + 1; i++)
            {
                var amount = Mathf.CeilToInt((MainMenu.Instance.Database.HealthLevels.Level(i) / 100f) * unit.lives);
                upgradeTotal += amount;
            }
            stat = unit.lives;
        }
        else if (unit.Upgrade == GridSlot.upgrade.Speed)
        {
            upgradeLevel = MainMenu.Instance.Database.SpeedLevels.Level(level + 1);
            upgradePriceLevel = MainMenu.Instance.Database.SpeedLevels.Gold(level + 1);
            for (int i = 0; i < level + 1; i++)
            {
                var amount = Mathf.CeilToInt((MainMenu.Instance.Database.SpeedLevels.Level(i) / 100f) * _slot.speed);
                upgradeTotal += amount;
            }
            stat = _slot.speed;
        }

        // E.g. 10% of 35 is 3.5, shown rounded up as 4; a unit with no upgrade stat keeps every
        // value at 0.
        upgradeAmount = (upgradeLevel / 100f) * stat;
        // Truncated to an int; e.g. 25% of a 1000-gold unit costs 250.
        _price = (int)(unit.Gold * (upgradePriceLevel / 100f));
        _id = id;
        _icon.sprite = unit.Icon;
        _name.text = unit.Name;
        _upgradeLevelText.text = "UPGRADE " + (level + 1);
        _upgradeAmountText.text = unit.Upgrade.ToString() + " + " + Mathf.CeilToInt(upgradeAmount);
        _upgradePriceText.text = _price.ToString("#,###");
        
        // Stars are only turned on, and since levels only rise earlier stars stay lit; the array
        // needs at least level entries.
        for (int i = 0; i < level; i++)
        {
            _upgradeStars[i].SetActive(true);
        }
        // From level 3 on no further upgrade can be bought.
        if (level >= 3)
        {
            _buyButton.gameObject.SetActive(false);
        }

        // The stats display must sit on this object or one of its children.
        var stats = GetComponentInChildren<StatsDisplayer>();
        stats.Setup(unit, upgradeAmount, upgradeTotal);
    }

    public void Buy()
    {
        if (_price > SaveManager.Instance.Data.Gold)
        {
            MainMenu.Instance.ShowMessage("You don't have enough money to upgrade this unit.");
        } else
        {
            SaveManager.Instance.Data.Gold -= _price;
            // The level is raised before Setup so the button at once offers the next upgrade.
            SaveManager.Instance.Data.Upgrades[_id]++;
            SaveManager.Instance.Save();
            Setup(_id, _slot, SaveManager.Instance.Data.Upgrades[_id]);
            MainMenu.Instance.PlayPurchase();
            SocialManager.Instance.UpgradeUnit();
        }
    }
}
