/*
 * In-match UI singleton. Most of its methods pass button events straight to Manager.Instance,
 * GainedGold writes one amount to every gold text, and Update shows the unit-control button only
 * in Fps or Tps camera mode while no unit is controlled.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
	private static UIManager _instance;

	[SerializeField] private Text[] _gainedGoldTexts;

	[SerializeField] private GameObject _controlUnitButton;

	public static UIManager Instance
	{
		get { return _instance; }
	}

	void Awake ()
	{
		// The last UIManager to wake becomes Instance.
		_instance = this;
	}

	public void Pause (bool pause)
	{
		Manager.Instance.Pause (pause);
	}

	public void LevelsMenu ()
	{
		Manager.Instance.LevelsMenu ();
	}

	public void NextLevelMenu ()
	{
		Manager.Instance.NextLevelMenu ();
	}

	public void RematchCustom ()
	{
		Manager.Instance.RematchCustom ();
	}

	public void RematchLevel ()
	{
		Manager.Instance.RematchLevel ();
	}

	public void OpenScene (string name)
	{
		Manager.Instance.OpenScene (name);
	}

	public void RestartScene ()
	{
		Manager.Instance.RestartScene ();
	}

	public void ThirdMode ()
	{
		Manager.Instance.ThirdMode ();
	}

	public void ExitFpsMode ()
	{
		Manager.Instance.ExitFpsMode ();
	}

	public void PickSpecial (int number)
	{
		Manager.Instance.PickSpecial (number);
	}

	public void FlyMode ()
	{
		Manager.Instance.FlyMode ();
	}

	public void FlyMode (bool activate)
	{
		Manager.Instance.FlyMode (activate);
	}

	public void GainedGold (int amount)
	{
		// The number is converted to text once and shared by all the texts.
		string text = amount.ToString ();
		for (int i = 0; i < _gainedGoldTexts.Length; i++)
		{
			_gainedGoldTexts [i].text = text;
		}
	}

	public void ControlUnit ()
	{
		Manager.Instance.ControlUnit ();
	}

	void Update ()
	{
        // In Fps or Tps mode with no controlled unit and unit controlling disabled, the button
        // keeps whatever state it had. In any other camera mode it is hidden.
        if (Manager.Instance.CameraMode == Manager.cameraMode.Fps || Manager.Instance.CameraMode == Manager.cameraMode.Tps)
        {
            if (Manager.Instance.ControlledUnit)
            {
                _controlUnitButton.SetActive(false);
            }
            else if (Manager.Instance.GameSetup.EnableUnitControlling)
            {
                _controlUnitButton.SetActive(true);
            }
        }
        else
        {
            _controlUnitButton.SetActive(false);
        }


	}

}
