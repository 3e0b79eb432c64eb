/*
 * Shows one left-side panel at a time. A panel prefab not yet shown is instantiated under this
 * object and its copy recorded, the previously held panel is hidden, and the prefab's copy becomes
 * the shown holder. Awake must run before SetLeftPanel, because it creates the table and sets the
 * instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class LeftPanelHandler : MonoBehaviour
{
    private static Dictionary<GameObject, GameObject> Panels;
    private static GameObject LeftPanelHolder;

    private static LeftPanelHandler Instance;

    private void Awake()
    {
        Panels = new Dictionary<GameObject, GameObject>();
        Instance = this;
    }

    public static void SetLeftPanel(GameObject newPanel)
    {
        if (!Panels.TryGetValue(newPanel, out var panel))
        {
            panel = Instantiate(newPanel);
            Panels.Add(newPanel, panel);
            panel.transform.SetParent(Instance.transform);
            
            var rect = panel.GetComponent<RectTransform>();
            // Zero size delta and anchored position make the copy match its anchors inside the
            // parent.
            rect.sizeDelta = Vector2.zero;
            rect.anchoredPosition = Vector2.zero;
        }

        if (LeftPanelHolder != null)
        {
            LeftPanelHolder.SetActive(false);
        }

        LeftPanelHolder = panel;
        LeftPanelHolder.SetActive(true);
    }
}
