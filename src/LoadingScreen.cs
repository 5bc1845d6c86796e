/*
 * Shows a loading screen that waits two real seconds, loads the match scene additively and
 * asynchronously, and makes it the active scene. The player then taps Play to start the game. Game
 * time is frozen in Start, so all timing here uses unscaled time. Progress only moves forward
 * through SetProgress, and Update eases the slider and its colour toward it while animating the
 * dots. Once progress reaches 1, Update switches to the tap prompt.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour {

    /// <summary>
    /// Starts at -1 so the first SetProgress(0) passes the only-increasing check.
    /// </summary>
    float _progress = -1;
    float _currentProgress;

    [Header("UI")]
    [SerializeField] float _progressSpeed = 0.2f;

    float _startProgressTime;

    [SerializeField] Slider _loadingSlider;
    [SerializeField] Image _progressImage;

    [SerializeField] Image _backgroundImage;
    [SerializeField] Text _hitText;

    [SerializeField] Text _loadingText;
    [SerializeField] Text _tapText;

    [SerializeField][Header ("Customize")] float _loadingTextDotsTime;
    float _currentDotTime;

    float _currentDots = -1;
    const string _loadingString = "LOADING";
    const int _maxDots = 5;

    [SerializeField] Gradient _progressColors;

    [Space][SerializeField] GameDatabase _database;

	void Start () {
        Time.timeScale = 0;
        SetProgress(0);

        _loadingText.text = _loadingString;
                
        _currentDotTime = _loadingTextDotsTime;

        _backgroundImage.sprite = _database.GetLoadingImage;
        _hitText.text = _database.GetLoadingHint;
		
		_loadingText.enabled = true;
		_tapText.enabled = false;

        StartCoroutine(LoadLevel());
    }

    IEnumerator LoadLevel() {

		 
        float start = Time.unscaledTime;

        while (Time.unscaledTime - start < 2){
            yield return null;
        }

        AsyncOperation load = SceneManager.LoadSceneAsync(GameDatabase.Match.Scene, LoadSceneMode.Additive);

        load.allowSceneActivation = true;
        while (!load.isDone) {
			SetProgress(load.progress);
			yield return new WaitForEndOfFrame();
		}
		
		SceneManager.SetActiveScene(SceneManager.GetSceneByName(GameDatabase.Match.Scene));
    }

    void Update() {
        if(_progress < 1){
            _currentDotTime -= Time.unscaledDeltaTime;
            if(_currentDotTime <= 0){
                _currentDotTime = _loadingTextDotsTime;
                SetDots();
            }
        }else{
            _loadingText.enabled = false;
			_tapText.enabled = true;
        }
        // The lerp factor grows with the time since the last progress change. With speed 0.2 it
        // reaches 1 after five seconds, so the bar catches up.
        _currentProgress = Mathf.Lerp(_currentProgress, _progress, (Time.unscaledTime-_startProgressTime) * _progressSpeed);
        _loadingSlider.value = _currentProgress;
    
        _progressImage.color = _progressColors.Evaluate(_currentProgress);
    }
	
	public void Play(){
		if(_progress < 1)
			return;

		gameObject.SetActive(false);
        Manager.Instance.startGame();
	}

    public void SetProgress(float progress) {
        if (progress <= _progress)  return;
        _startProgressTime = Time.unscaledTime;
        _progress = progress;
    }

    /// <summary>
    /// Cycles the suffix through one to six dots and then back to none: the counter runs 0 to 5 for
    /// one to six dots, then wraps to -1 for no dots.
    /// </summary>
    void SetDots() {
        _currentDots++;
        if (_currentDots > _maxDots) _currentDots = -1;
        string dots = string.Empty;
        for (int i = 0; i < _currentDots + 1; i++) {
            dots += ".";
        }
        _loadingText.text = _loadingString + dots;
    }
}
