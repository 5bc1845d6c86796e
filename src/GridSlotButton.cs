/*
 * Drives one cell of a formation grid, whose Index is its position in a formation's Slots array
 * and is set by GridUI.Awake. Set and SetOpponent toggle the cell. An empty cell takes GridUI's
 * SelectedUnit if the cost and count caps allow it, and a filled cell is emptied. The result is
 * written into the player or enemy formation before GridUI recomputes the cost displays.
 * Set(GridSlot) and Refresh change only the icon, while the Clear methods empty both the icon and
 * the formation slots.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridSlotButton : MonoBehaviour
{
    int _index;
    public int Index
    {
        get { return _index; }
        set { _index = value; }
    }

    GridSlot _unit;

    [SerializeField]
    Image _icon;

    GridFormation _formation;

    public void Clear()
    {
        // Writes null into both formations at this index, whereas ClearPlayer and ClearEnemy touch
        // only one formation.
        _unit = null;
        _icon.sprite = GridUI.Instance.EmptySlot;

        GridUI.Instance.PlayerFormation.Slots[Index] = null;
        GridUI.Instance.EnemyFormation.Slots[Index] = null;
    }
    public void ClearPlayer()
    {
        _unit = null;
        _icon.sprite = GridUI.Instance.EmptySlot;

        GridUI.Instance.PlayerFormation.Slots[Index] = null;
    }
    public void ClearEnemy()
    {
        _unit = null;
        _icon.sprite = GridUI.Instance.EmptySlot;

        GridUI.Instance.EnemyFormation.Slots[Index] = null;
    }

    public void Refresh()
    {
        // An empty cell keeps whatever sprite it already shows.
        if (_unit)
        {
            _icon.sprite = _unit.Icon;
        }
    }

    public void SetFormation(GridFormation formation)
    {
        _formation = formation;
    }

    public void Set(GridSlot unit)
    {
        if (!unit)
        {
            _icon.sprite = GridUI.Instance.EmptySlot;
        }
        else
        {
            _unit = unit;
            _icon.sprite = _unit.Icon;
        }
    }
    public void Set()
    {
        //Set
        if (!_unit)
        {
            if (!GridUI.Instance.SelectedUnit)
            {
                return;
            }
            //Cost limit check
            if ((GridUI.Instance.PlayerFormation.TotalCost+GridUI.Instance.SelectedUnit.Cost) > GameDatabase.Match.CostLimit)
            {
                return;
            }

            //Max allowed check
            if (GridUI.Instance.SelectedUnit.MaxAllowed < 100)
            {
                int quantity = GridUI.Instance.PlayerFormation.UnitInstances(GridUI.Instance.SelectedUnit);
                if(quantity >= GridUI.Instance.SelectedUnit.MaxAllowed)
                {
                    return;
                }
            }
                
            _unit = GridUI.Instance.SelectedUnit;
            _icon.sprite = _unit.Icon;
        }//Unset
        else
        {
            _unit = null;
            _icon.sprite = GridUI.Instance.EmptySlot;
        }

        // Each early return above skips this write, the cost refresh and the sound, so a refused
        // placement changes nothing.
        GridUI.Instance.PlayerFormation.Slots[Index] = _unit;

        GridUI.Instance.Refresh();
        MainMenu.Instance.PlayUnitSlot();
    }

    public void SetOpponent()
    {
        //Set
        if (!_unit)
        {
            if (!GridUI.Instance.SelectedUnit)
            {
                return;
            }
            //Cost limit check
            if ((GridUI.Instance.EnemyFormation.TotalCost +GridUI.Instance.SelectedUnit.Cost)> GameDatabase.Match.CostLimit)
            {
                return;
            }

            //Max allowed check
            if (GridUI.Instance.SelectedUnit.MaxAllowed < 100)
            {
                int quantity = GridUI.Instance.EnemyFormation.UnitInstances(GridUI.Instance.SelectedUnit);
                if (quantity >= GridUI.Instance.SelectedUnit.MaxAllowed)
                {
                    return;
                }
            }

            _unit = GridUI.Instance.SelectedUnit;
            _icon.sprite = _unit.Icon;
        }//Unset
        else
        {
            _unit = null;
            _icon.sprite = GridUI.Instance.EmptySlot;
        }

        GridUI.Instance.EnemyFormation.Slots[Index] = _unit;

        GridUI.Instance.Refresh();
        MainMenu.Instance.PlayUnitSlot();
    }

}
