/*
 * When enabled, tells GridUI whether the custom match view is open, resets the category toggles so
 * that only the given toggle ends up on, and shows unit category 0.
 */
using UnityEngine;

public class MatchMenuPanel : MonoBehaviour
{
    public UnityEngine.UI.Toggle toggle;
    public UnityEngine.UI.ToggleGroup toggleGroup;
    public GridUI gridUI;
    public bool isCustom;

    void OnEnable()
    {
        // Skipped until the menu singleton exists.
        if (MainMenu.Instance == null)
        {
            return;
        }
        GridUI.Instance.IsCustomMatchOpen = isCustom;

        UnityEngine.UI.Toggle[] toggles = toggleGroup.GetComponentsInChildren<UnityEngine.UI.Toggle>();
        foreach (UnityEngine.UI.Toggle t in toggles)
        {
            t.isOn = false;
        }

        if (!toggle.isOn)
        {
            toggle.isOn = true;
        }

        gridUI.RefreshUnitListByCategory(0);
    }

}
