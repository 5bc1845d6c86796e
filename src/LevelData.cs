/*
 * Asset describing one level: its name, flag, scene, experience and gold rewards, player cost
 * limit, achievement id and the enemy formation asset. All fields are read through properties, and
 * some properties can also be set.
 */
using UnityEngine;

public class LevelData : ScriptableObject
{
    /// <summary>
    /// GridUI.SetSceneCustom picks random scene names from these members as strings, so adding a
    /// member adds it to the random pick for custom matches.
    /// </summary>
    public enum sceneNames
    {
        Desert,
        Island,
        River,
        Snow,
        Woods
    }

    [SerializeField]
    string _name;
    public string Name
    {
        get { return _name; }
        set { _name = value; }
    }

    [SerializeField]
    Sprite _flag;

    [SerializeField]
    sceneNames _scene;
    public sceneNames Scene
    {
        get { return _scene; }
        set { _scene = value; }
    }

    [SerializeField]
    int _expReward;
    [SerializeField]
    int _goldReward;
    [SerializeField]
    int _playerCostLimit;

    [SerializeField]
    string _achievementId;

    [SerializeField]
    GridFormationData _gridFormation;
    public GridFormationData GridFormation
    {
        get { return _gridFormation; }
        set { _gridFormation = value; }
    }

    #region Getters

    public int ExpReward
    {
        get { return _expReward; }
    }
    public int GoldReward
    {
        get { return _goldReward; }
    }
    public int PlayerCostLimit
    {
        get { return _playerCostLimit; }
    }

    public Sprite Flag
    {
        get { return _flag; }
        set { _flag = value; }
    }

    public string AchievementId
    {
        get { return _achievementId; }
        set { _achievementId = value; }
    }
    #endregion
}
