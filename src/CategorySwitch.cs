/*
 * Toggle handler that refreshes the unit list by category and ignores toggles turning off.
 */
using UnityEngine;

public class CategorySwitch : MonoBehaviour {

	public GridSlot.category category;

	public void OnToggleChange(bool value){
		if(value)
			GridUI.Instance.RefreshUnitListByCategory((int)category);
	}
}
