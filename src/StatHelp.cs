/*
 * Press-and-hold help for one stat. Holding for half a second of game time shows the stat's
 * description through the parent StatsDisplayer. A release under 0.2 seconds forwards the tap to
 * the parent Button. Leaving or clicking hides the help.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StatHelp : MonoBehaviour,  IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerClickHandler {

	[SerializeField] int _stat;

	//In
	StatsDisplayer _displayer;
	Button _button;
	
	//Out
	float _currentHoldTime;

	const float _holdTimer = 0.5f;
	const float _clickTimer = 0.2f;
	const float _cursorTolerance = 0.5f;

	void Awake(){
		_displayer = GetComponentInParent<StatsDisplayer>();
		_button = GetComponentInParent<Button>();
	}

	public void Hold(){
		StopAllCoroutines();
		StartCoroutine(hold());
	}

	IEnumerator hold(){
		_currentHoldTime = 0;
		while(_currentHoldTime < _holdTimer){
			_currentHoldTime += Time.deltaTime;
			yield return null;
		}
		_displayer.ShowHelp(_stat);
	}

	void CheckCursor(float movement){

			if(movement > _cursorTolerance){
				CancelHold(false);
			}
	}

	public void CancelHold(bool click){
		StopAllCoroutines();
		_displayer.HideHelp();
	}

	public void OnPointerDown (PointerEventData eventData){
		Hold();
	}

	public void OnPointerUp (PointerEventData eventData){

	}

	public void OnPointerExit (PointerEventData eventData){
		CancelHold(false);
	}

	public void OnPointerClick (PointerEventData eventData){
		// The hold timer measures how long the press lasted, so a quick tap still triggers the
		// button. The timer is reset afterwards for the next press.
		if(_button && _currentHoldTime < _clickTimer)
			_button.onClick.Invoke();
		CancelHold(true);
		_currentHoldTime = 0;
	}
}
