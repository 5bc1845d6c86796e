/*
 * Shows one unit's stats in a list or selection display and makes that unit GridUI's SelectedUnit
 * when chosen. Setup and SetUnit store the unit and pass StatsDisplayer a preview bonus built from
 * saved upgrade levels. A toggle change or Select sets the selection, and pressing down asks the
 * stats displayer to Hold.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GridUIUnitButton : MonoBehaviour, IPointerDownHandler
{
    GridSlot _unit;
    public GridSlot Unit
    {
        get { return _unit; }
    }

    [SerializeField]
    StatsDisplayer _stats;

    public Toggle toggle;

    void Awake()
    {
        if (_unit)
        {
            Setup();
        }
    }



    public void Setup (GridSlot unit)
    {
        _unit = unit;

        Setup();
    }

    void Setup()
    {
        int upgradeLevel = SaveManager.Instance.Data.Upgrades[_unit.Id];
        
        //Extra calculations for damage preview
        int upgrade = 0;
        if (_unit.Upgrade == GridSlot.upgrade.Attack)
        {
            // Sums per-level bonuses for levels 0 through the saved level inclusive, treating each
            // level's value as a percent of the base stat and rounding up: saved level 1 with 5
            // and 10 percent on damage 10 gives 1 + 1 = 2.
            for (int i = 0; i < (upgradeLevel + 1); i++)
            {
                int amount = Mathf.CeilToInt(((MainMenu.Instance.Database.AttackLevels.Level(i)) / 100f) * _unit.damage);

                upgrade += amount;
            }
        }
        else if (_unit.Upgrade == GridSlot.upgrade.Health)
        {
            for (int i = 0; i < (upgradeLevel + 1); i++)
            {
                int amount = Mathf.CeilToInt(((MainMenu.Instance.Database.HealthLevels.Level(i)) / 100f) * _unit.lives);

                upgrade += amount;
            }
        }
        else if (_unit.Upgrade == GridSlot.upgrade.Speed)
        {
            for (int i=0; i<(upgradeLevel+1); i++)
            {
                int amount = Mathf.CeilToInt(((MainMenu.Instance.Database.SpeedLevels.Level(i)) / 100f) * _unit.speed);

                upgrade += amount;
            }
        }
        
        // A unit whose upgrade is None passes a bonus of 0.
        _stats.Setup(_unit, 0f, upgrade);
    }

    public void SetUnit(GridSlot unit)
    {
        _unit = unit;
        Setup();
    }
    public void Select()
    {
        GridUI.Instance.SelectedUnit = Unit;

        //If this is attached to a toggle, set it on
        if (toggle != null && !toggle.isOn)
        {
            toggle.isOn = true;
        }
    }


    public void OnPointerDown(PointerEventData eventData)
    {
        if (_stats)
        {
            _stats.Hold();
        }
    }


    public void OnToggleChanged(bool selected)
    {
        if (selected)
        {
            Select();
        }
    }


}
