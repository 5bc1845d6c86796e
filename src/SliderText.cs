/*
 * Shows the value of the Slider on this object or a parent in the Text beside it, and updates on
 * every change as well as once at wake.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderText : MonoBehaviour
{
	private Slider _slider;
	private Text _text;

	void Awake ()
	{
		_slider = GetComponentInParent<Slider> ();
		_text = GetComponent<Text> ();

		_slider.onValueChanged.AddListener (delegate(float arg0) {
			
			Refresh ();

		});

		Refresh ();
	}

	private void Refresh ()
	{
		_text.text = _slider.value.ToString ();
	}
}
