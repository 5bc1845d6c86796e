/*
 * Asset holding one team's formation: the unit in each slot, the team side and a flag sprite.
 */
using UnityEngine;

public class GridFormationData : ScriptableObject
{
    [SerializeField]
    GridSlot[] _slots;
    public GridSlot[] Slots
    {
        get {return _slots; }
        set {_slots=value; }
    }

    [SerializeField]
    BattleGrid.teamside _team;
    public BattleGrid.teamside Team
    {
        get { return _team; }
        set { _team = value; }
    }

    /// <summary>
    /// This field has no SerializeField, so Unity does not save the flag with the asset.
    /// </summary>
    Sprite _flag;
    public Sprite Flag
    {
        get { return _flag; }
        set { _flag = value; }
    }
}
