/*
 * Button handler that closes its parent panel, tells MainMenu to go home, go back or open a chosen
 * panel, and plays the UI sound. For a non-animated parent panel the switch happens at once; an
 * animated one leaves the OpenNextPanel call until later.
 */
using UnityEngine;

public class PanelButton : MonoBehaviour
{
	public enum buttonFuntion
	{
		OpenPanel,
		BackPanel,
		HomePanel
	}

	private UIPanel _panel;
	[SerializeField] private UIPanel _panelToOpen;

	[SerializeField] private buttonFuntion _buttonFunction;
	[SerializeField] private bool _closePanel = true;
	[SerializeField] private bool _playSound = true;

	void Awake ()
	{
		_panel = GetComponentInParent<UIPanel> ();
	}

	public void Press ()
	{
		if (_closePanel)
		{
			_panel.Close ();
		}

		if (_buttonFunction == buttonFuntion.HomePanel)
		{
			MainMenu.Instance.HomePanel ();
		}
		else if (_buttonFunction == buttonFuntion.BackPanel)
		{
			MainMenu.Instance.PreviousPanel ();
		}
		else
		{
			MainMenu.Instance.NextPanel = _panelToOpen;
		}

		if (_playSound)
		{
			MainMenu.Instance.PlayUI ();
		}

		// Open next panel
		if (!_panel.Animated)
		{
			MainMenu.Instance.OpenNextPanel ();
		}
	}
}
