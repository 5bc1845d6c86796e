/*
 * Lazily finds the scene's T, or creates a hidden, unsaved GameObject holding one, and caches the
 * result for later calls.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {	
	
	static T _instance;
	
	protected static T Instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<T>();
			}
			
			if (_instance == null) {
				_instance = new GameObject("_" + typeof(T)).AddComponent<T>();
				_instance.gameObject.hideFlags = HideFlags.HideAndDontSave;
			}
			
			return _instance;
		}
	}
	
	public static T GetInstance() {
		return Instance;
	}
}
