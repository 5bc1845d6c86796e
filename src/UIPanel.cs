/*
 * Opens through a PopupControl, an Animator bool named Open, or plain activation, and closes
 * through the Animator or deactivation. It reports Finish once layer 0 is in the Open state.
 */
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	[SerializeField] private bool _openByDefault;
	public bool OpenByDefault
	{
		get { return _openByDefault; }
	}
		
	private Animator _animator;

	public bool Animated
	{
		get 
		{ 
			if (_animator)
			{
				return true;
			}

			return false;
		}
	}

	private PopupControl _popupControl;

	private const string _open = "Open";

	private bool _finish;
	public bool Finish
	{
		get { return _finish; }
	}

	[SerializeField] private bool _ignoreAnimator;


	void Awake ()
	{
		// With _ignoreAnimator set, no Animator is stored, so the panel counts as not animated and
		// closes by deactivation.
		if (!_ignoreAnimator)
		{
			_animator = GetComponent<Animator> ();
		}

		_popupControl = GetComponent<PopupControl> ();
	}

	public void Open ()
	{
		gameObject.SetActive (true);

		if (_popupControl)
		{
			_popupControl.Open ();
		}
		else if (_animator)
		{
			_animator.SetBool (_open, true);
		}
		else
		{
			gameObject.SetActive (true);
		}
	}

	/// <summary>
	/// Does not check PopupControl, so a popup panel without an animator is closed by deactivation.
	/// </summary>
	public void Close ()
	{
		if (_animator)
		{
			_animator.SetBool (_open, false);
		}
		else
		{
			gameObject.SetActive (false);
		}
	}

	public void OpenNextPanel ()
	{
		MainMenu.Instance.OpenNextPanel ();
	}

	void Update ()
	{
		if (_animator)
		{
			// Get finish animation flag
			_finish = _animator.GetCurrentAnimatorStateInfo (0).IsName (_open);
		}
		else
		{
			_finish = true;
		}
	}
}
