/*
 * On each enable, resets a cached ScrollRect to its middle and flings its content downward with a
 * huge velocity.
 */
using UnityEngine;

public class AutoScroll : MonoBehaviour {

	UnityEngine.UI.ScrollRect _scroll;
	UnityEngine.UI.ScrollRect Scroll{
		get{
			if(!_scroll)
				_scroll = GetComponent<UnityEngine.UI.ScrollRect>();
			return _scroll;
		}
	}

	void OnEnable(){
		Scroll.normalizedPosition = Vector2.one*0.5f;
		Scroll.velocity = Vector2.up*-1000000;
	}
}
