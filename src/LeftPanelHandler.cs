/*
 * Shows one left-side panel at a time. A panel not yet in the list is instantiated under this
 * object and recorded, the previously held panel is hidden, and a new holder is taken from the
 * list. Awake must run before SetLeftPanel, because it creates the list and sets the instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class LeftPanelHandler : MonoBehaviour
{
    private static List<GameObject> Panels;
    private static GameObject LeftPanelHolder;

    private static LeftPanelHandler Instance;

    private void Awake()
    {
        Panels = new List<GameObject>();
        Instance = this;
    }

    public static void SetLeftPanel(GameObject newPanel)
    {
        if (!Panels.Contains(newPanel))
        {
            newPanel = Instantiate(newPanel);
            Panels.Add(newPanel);
            newPanel.transform.SetParent(Instance.transform);
            
            var rect = newPanel.GetComponent<RectTransform>();
            // Zero size delta and anchored position make the copy match its anchors inside the
            // parent.
            rect.sizeDelta = Vector2.zero;
            rect.anchoredPosition = Vector2.zero;
        }

        if (LeftPanelHolder != null)
        {
            LeftPanelHolder.SetActive(false);
        }

        LeftPanelHolder = CommonTools.GetFirstOrDefault(newPanel, Panels);
    }
}
