/*
 * A team's array of unit slots plus its flag, used to total slot costs and count copies of a unit.
 * When a formation starts and finds another formation of the same team, it takes over that
 * formation's slot array, refreshes the matching GridUI icons and destroys the other one. Setup
 * marks a formation to survive scene loads.
 */
using UnityEngine;

public class GridFormation : MonoBehaviour
{
    private Sprite _flag;
    [SerializeField]
    private BattleGrid.teamside _team;
    [SerializeField]
    private GridSlot[] _slots;

    public GridSlot[] Slots { get { return _slots; } set { _slots = value; } }

    public BattleGrid.teamside Team { get { return _team; } set { _team = value; } }
    
    public int TotalCost
    {
        get
        {
            int totalCost = 0;
            for (int i = 0; i < _slots.Length; i++)
            {
                GridSlot unit = _slots[i];
                if (unit)
                {
                    totalCost += unit.Cost;
                }
            }
            return totalCost;
        }
    }

    public Sprite Flag { get { return _flag; } set { _flag = value; } }

    void Start()
    {
        // FindObjectsOfType also returns this formation, hence the formation != this check.
        GridFormation[] formations = FindObjectsOfType<GridFormation>();
        foreach(GridFormation formation in formations)
        {
            if(formation.Team == Team && formation != this)
            {
                // Shares the other formation's array rather than copying it. Player formations
                // update both GridIcons and GridIconsA, enemy ones GridIconsB, so these icon
                // arrays need at least Slots.Length entries.
                Slots = formation.Slots;
                for(int i = 0; i < Slots.Length; i++)
                {
                    if (Team == BattleGrid.teamside.Player)
                    {
                        print("Refresh slots");
                        GridUI.Instance.GridIcons[i].Set(Slots[i]);
                        GridUI.Instance.GridIconsA[i].Set(Slots[i]);
                    }
                    else if(Team == BattleGrid.teamside.Enemy)
                    {
                        GridUI.Instance.GridIconsB[i].Set(Slots[i]);
                    }
                }
                // Destroy takes effect at the end of the frame, after this loop has finished.
                Destroy(formation.gameObject);
                GridUI.Instance.Refresh();
            }
        }
    }

    public void Clear()
    {
        for(int i = 0; i < _slots.Length; i++)
        {
            // Clears the array in place, so any holder of the same array sees the slots emptied.
            _slots[i] = null;
        }
    }

    public int UnitInstances(GridSlot unit)
    {
        if (!unit)
        {
            return 0;
        }
        int amount = 0;
        for (int i = 0; i < Slots.Length; i++)
        {
            GridSlot slotUnit = Slots[i];
            // Matches by UnitPath rather than by reference, so separate GridSlot objects for the
            // same unit all count.
            if(slotUnit && slotUnit.UnitPath == unit.UnitPath)
            {
                amount++;
            }
        }
        return amount;
    }

    public void Setup()
    {
        DontDestroyOnLoad(gameObject);
    }
}
