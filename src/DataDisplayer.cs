/*
 * Writes saved values into text fields, one per configured element, and rewrites them whenever
 * SaveManager raises OnDataChange.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

public class DataDisplayer : MonoBehaviour {

	[System.Serializable]
	private class Element {

		[SerializeField]
		private SaveManager.DataSet _data;
		public SaveManager.DataSet Data {
			get {
				return _data;
			}
		}

		[SerializeField]
		private Text _text;
		public Text Text {
			get {
				return _text;
			}
		}

	}

	[SerializeField]
	private Element[] _elements;

	void Start() {
		SaveManager.Instance.OnDataChange += Refresh;
		Refresh();
	}

	private void Refresh() {
		for (int i = 0; i < _elements.Length; i ++) {
			Element element = _elements[i];
			if (element == null) {
				continue;
			}

			if (!element.Text) {
				continue;
			}

			string niceText = "0";
			int raw = SaveManager.Instance.GetData(element.Data);

			// Zero and negative values show as 0. Larger ones get group separators, so 12500
			// becomes 12,500 in a culture using commas.
			if (raw > 0) {
				niceText = raw.ToString("#,###");
			}

			element.Text.text = niceText;
		}
	}
}
