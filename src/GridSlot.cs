/*
 * Asset describing one purchasable unit: shop data such as cost, gold, icon and in-app purchase
 * info, plus combat stats in public fields. GridUI filters and sorts these by category and cost.
 * GridSlotButton places them into formation slots under cost and count caps. GridUIUnitButton
 * builds its upgrade preview from the public damage, lives and speed.
 */
using UnityEngine;

public class GridSlot : ScriptableObject
{
    /// <summary>
    /// GridUI compares the integer value of a category with its categoryIndex, so reordering these
    /// members changes which units each index shows.
    /// </summary>
    public enum category{Medieval, Modern, Creatures, Epic}
    public enum upgrade { None, Attack, Health, Speed}

    [SerializeField]
    string _name;

    [SerializeField]
    Sprite _icon;

    [SerializeField]
    int _cost;

    [SerializeField]
    int _gold;

    [SerializeField, Tooltip("This unit is considered EPIC!!!")]
    bool _epic;

    [SerializeField]
    Shop.IAPData _IAP;

    /// <summary>
    /// GridUIUnitButton uses this as the index into the saved Upgrades array.
    /// </summary>
    [SerializeField, Tooltip("Automatically Set")]
    int _id;

    [SerializeField]
    upgrade _upgrade;

    [SerializeField, TextArea]
    string _description;

    [SerializeField]
    category _category;


    [HeaderAttribute("Generic unit parameters - drag below to auto fill")]
    [SerializeField]
    string _unitPath;

    [SerializeField, Range(0f, 1f)]
    float _lifeSteal;

    /// <summary>
    /// GridSlotButton enforces this cap only when it is below 100; at the default of 100 or above,
    /// a team may place any number of this unit.
    /// </summary>
    [SerializeField, Tooltip("Maximum number of instances allowed per team")]
    int _maxAllowed = 100;

    public string fullPath;
    public float damage;
    public float lives;
    public float speed;
    public float range;
    public float shootRate;
    public float accuracyMarginError;
    public float knockBackForce;
    public archer.shootMode shootMode;
    public float areaDamage;
    public float totalDamage;




    public Sprite Icon
    {
        get { return _icon; }
    }

    public string UnitPath
    {
        get { return _unitPath; }
        set { _unitPath = value; }
    }

    public int Cost
    {
        get { return _cost; }
    }

    public string Name
    {
        get { return _name;  }
    }

    public int Gold
    {
        get { return _gold; }
    }

    public int Id
    {
        get { return _id; }
        set { _id= value; }
    }

    public upgrade Upgrade
    {
        get { return _upgrade; }
    }

    public int MaxAllowed
    {
        get { return _maxAllowed; }
    }

    public bool Epic
    {
        get { return _epic; }
    }

    public Shop.IAPData IAP
    {
        get { return _IAP; }
    }

    public string Description
    {
        get { return _description; }
    }

    public category Category
    {
        get { return _category; }
        set { _category = value; }
    }

    public float LifeSteal
    {
        get { return _lifeSteal; }
        set { _lifeSteal = value; }
    }


}
