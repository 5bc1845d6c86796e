/*
 * Runtime debug panel that overrides GameSetup's debuggable values while it exists. On first Awake
 * it copies the current setup values into the static Options, registers itself as the instance and
 * mirrors the values onto whichever UI widgets are assigned. It then survives scene loads, and
 * later copies destroy themselves. UI callbacks write straight into Options, which GameSetup's
 * getters read once Instance is set. The panel slides horizontally: dragging moves it by the
 * pointer delta, and a fast release starts a coroutine that keeps sliding until it reaches either
 * limit.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class DebugMenu : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
{
    static DebugMenu _instance;
    public static DebugMenu Instance { get { return _instance; } }

    /// <summary>
    /// Static, so it keeps its values when the duplicate in a reloaded scene destroys itself.
    /// Shadows and Animators hold the "disable" flags, as copied from DisableShadows and
    /// DisableAnimators.
    /// </summary>
    public static DebugOptions Options;

    [SerializeField]
    RectTransform _container;
    [SerializeField]
    float _maxLeft,_maxRight;

    [SerializeField]
    float _autoOpenDelta;
    [SerializeField]
    float _autoOpenSpeed;
    [SerializeField]
    float _minOpenSpeed;

    [Header("UI")]
    [SerializeField]
    Toggle _unitControlling;
    [SerializeField]
    Toggle _areaMode;
    [SerializeField]
    Slider _cloneAmount;
    [SerializeField]
    Toggle _shadows;
    [SerializeField]
    Toggle _animators;
    [SerializeField]
    Slider _targetFrequency;
    [SerializeField]
    Toggle _targetKill;
    [SerializeField]
    Slider _framerate;
    [Space]
    [SerializeField]
    GameSetup _setup;

    public class DebugOptions
    {
        public bool UnitControl;
        public bool AreaMode;
        public int CloneAmount;
        public bool Shadows;
        public bool Animators;
        public float TargetFrequency;
        public bool TargetKill;
        public int Framerate;
    }

    void Awake()
    {
        if (Instance)
        {
            Destroy(gameObject);
            return;
        }
        // Options is filled while _instance is still null, so the GameSetup getters return their
        // serialized values here instead of reading back the fresh, empty Options.
        Options = new DebugOptions();
        Options.UnitControl = _setup.EnableUnitControlling;
        Options.AreaMode = _setup.UseAreaMode;
        Options.CloneAmount = _setup.CloneAmount;
        Options.Shadows = _setup.DisableShadows;
        Options.Animators = _setup.DisableAnimators;
        Options.TargetFrequency = _setup.LookTargetFrequency;
        Options.TargetKill = _setup.OnlyTargetWhenKilled;
        Options.Framerate = _setup.FrameRate;
        _instance = this;

        // Each widget is optional, and unassigned ones are skipped.
        if (_unitControlling)
        {
            _unitControlling.isOn = Options.UnitControl;
        }
        if (_areaMode)
        {
            _areaMode.isOn = Options.AreaMode;
        }
        if (_cloneAmount)
        {
            _cloneAmount.value = Options.CloneAmount;
        }
        if (_shadows)
        {
            _shadows.isOn = Options.Shadows;
        }
        if (_animators)
        {
            _animators.isOn = Options.Animators;
        }
        if (_targetFrequency)
        {
            _targetFrequency.value = Options.TargetFrequency;
        }
        if (_targetKill)
        {
            _targetKill.isOn = Options.TargetKill;
        }
        if (_framerate)
        {
            _framerate.value = Options.Framerate;
        }

        // Keeps the panel and its Options across ReloadScene; the copy placed in the reloaded
        // scene is destroyed by the Instance check above.
        DontDestroyOnLoad(gameObject);
    }

    public void UnitControl(bool control)
    {
        Options.UnitControl = control;
    }
    public void AraMode(bool areamode)
    {
        Options.AreaMode = areamode;
    }
    public void CloneAmount(float amount)
    {
        // Slider values are truncated toward zero, so 2.7 becomes 2.
        Options.CloneAmount = (int)amount;
    }
    public void Shadows(bool disable)
    {
        Options.Shadows = disable;
    }
    public void Animators(bool disable)
    {
        Options.Animators = disable;
    }
    public void TargetFrequency(float frequency)
    {
        Options.TargetFrequency = frequency;
    }
    public void TargetKill(bool enable)
    {
        Options.TargetKill = enable;
    }
    public void FrameRate(float framerate)
    {
        Options.Framerate = (int)framerate;
        // Unlike the other handlers, this one also applies the value to the engine at once.
        Application.targetFrameRate = (int)framerate;
    }
    public void ReloadScene()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void Open(Vector2 direction)
    {
        Open(direction.x);
    }

    /// <summary>
    /// Shifts the container's x by direction and clamps it to [_maxLeft, _maxRight]. For example,
    /// with limits -300 and 0, x at -20 and direction 50, x becomes 30 and is clamped to 0.
    /// </summary>
    public void Open(float direction)
    {
        Vector2 position = _container.anchoredPosition;
        position += Vector2.right * direction;
        if(position.x < _maxLeft)
        {
            position.x = _maxLeft;
        }
        else if(position.x > _maxRight)
        {
            position.x = _maxRight;
        }
        _container.anchoredPosition = position;
    }
    IEnumerator AutoOpen(float direction)
    {
        // Ends once the clamp in Open lands exactly on a limit. If the panel already rests at a
        // limit, the loop body never runs.
        while (_container.anchoredPosition.x != _maxLeft && _container.anchoredPosition.x != _maxRight)
        {
            // direction is in units per second, scaled here by the frame time.
            Open(direction * Time.deltaTime);
            yield return null;
        }
    }

    void IDragHandler.OnDrag(PointerEventData eventData)
    {
        Open(eventData.delta.x);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        print(eventData.delta.x);
        // Only the last frame's horizontal delta decides. Its magnitude is raised to at least
        // _minOpenSpeed, keeping the sign, then scaled by _autoOpenSpeed. For example, with
        // _minOpenSpeed 20 and _autoOpenSpeed 10, a delta of -8 becomes -20 and the panel slides
        // left at 200 units per second.
        if (Mathf.Abs(eventData.delta.x) > _autoOpenDelta)
        {
            float direction = eventData.delta.x;
            if (direction > -_minOpenSpeed && direction < 0) // -speed < direction < 0
            {
                direction = -_minOpenSpeed;
            }
            else if (direction < _minOpenSpeed && direction > 0) // speed > direction > 0
            {
                direction = _minOpenSpeed;
            }
            StartCoroutine(AutoOpen(direction * _autoOpenSpeed));
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Stops any running AutoOpen so it does not fight the new drag.
        StopAllCoroutines();
    }
}
