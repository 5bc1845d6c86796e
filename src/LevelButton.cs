/*
 * Drives one level-select button. Setup styles it as next, locked or beaten by comparing its id
 * with the player's current level. Press loads that level's match settings and enemy formation
 * into shared state for the grid UI and main menu. Setup must run before Press, because Press
 * reads the id, cost limit and scene that Setup stores.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelButton : MonoBehaviour {

    Button button;
    Text numberText;
    int _levelId;
    int _costLimit;
    string _scene;

    [SerializeField] GameObject _beatenIndicator;
    [SerializeField] GameObject _lockIcon;

    public int LevelId {
        get { 
            return _levelId;
        }
        set{
            _levelId = value;
        }
    }
	
	public void Setup(int id, int currentLevel, int limit, string scene){
        button = GetComponent<Button>();
        numberText = GetComponentInChildren<Text>();
        
        _levelId = id;
        numberText.text = (_levelId + 1).ToString();
        _scene = scene;

        // Only the next and beaten cases store the cost limit. A locked button keeps its old
        // value, but it is also made non-interactable.
        if (currentLevel == id) {

			button.image.sprite = MainMenu.Instance.NextLevelIcon;
            button.interactable = true;

            _beatenIndicator.SetActive(false);
            _lockIcon.SetActive(false);
            numberText.gameObject.SetActive(true);
			
			_costLimit = limit;
        } 
        else if (currentLevel < id) {
			
			button.image.sprite = MainMenu.Instance.LockedLevelIcon;

            button.interactable = false;
            _beatenIndicator.SetActive(false);
            _lockIcon.SetActive(true);
            numberText.gameObject.SetActive(false);
        }
        else if(currentLevel > id){
			
			button.image.sprite = MainMenu.Instance.UnlockedLevelIcon;

            button.interactable = true;
            _beatenIndicator.SetActive(true);
            _lockIcon.SetActive(false);
            numberText.gameObject.SetActive(true);
			
			_costLimit = limit;
        }
	}

	public void Press(){

        GridUI.Instance.Clear();
        GameDatabase.Match.Level = _levelId;
        GameDatabase.Match.CostLimit = _costLimit;
        GameDatabase.Match.Scene = _scene;
        GridUI.Instance.PlayerFormation.Clear();
        GridUI.Instance.EnemyFormation.Clear();

        LevelData data = MainMenu.Instance.Database.Levels[_levelId];
        GridFormationData formation = data.GridFormation;

        // Copies by index, so the enemy formation must have at least as many slots as the level
        // data.
        for (int i = 0; i < formation.Slots.Length; i++)
            GridUI.Instance.EnemyFormation.Slots[i] = formation.Slots[i];

		GridUI.Instance.EnemyFormation.Flag = data.Flag;

        // Counts enemies by name and skips empty slots; for example, two slots named A and one
        // named B give {A: 2, B: 1}.
        var enemyTypes = new System.Collections.Generic.Dictionary<string, int>();
        for (int i = 0; i < GridUI.Instance.EnemyFormation.Slots.Length; i++)
        {
            if (GridUI.Instance.EnemyFormation.Slots[i])
            {
                string name = GridUI.Instance.EnemyFormation.Slots[i].Name;

                if (enemyTypes.ContainsKey(name))
                    enemyTypes[name]++;
                else
                    enemyTypes.Add(name, 1);
            }
        }
		
        MainMenu.Instance.SetEnemyNames(enemyTypes);

		// Ids are zero-based, so id 0 shows as Level 1.
		string levelName = "Level "+(_levelId+1);
		MainMenu.Instance.SetLevelName(levelName);

        GridUI.Instance.Refresh();
	}
}
