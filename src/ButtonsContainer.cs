/*
 * Static registry of UiButtons, at most one per GameObject, used to deselect the others when one
 * is pressed. GetButtons hands out the live list itself.
 */
using System.Collections.Generic;

public static class ButtonsContainer
{
    private static List<UiButton> Buttons = new List<UiButton>();

    public static void Registry(UiButton button)
    {
        foreach (var b in Buttons)
        {
            if (b.gameObject == button.gameObject)
            {
                return;
            }
        }

        Buttons.Add(button);
    }

    public static void Unregister(UiButton button)
    {
        foreach (var b in Buttons)
        {
            if (b.gameObject == button.gameObject)
            {
                // Returning right after Remove leaves the loop before the changed list would be
                // enumerated again.
                Buttons.Remove(b);
                return;
            }
        }
    }

    public static List<UiButton> GetButtons()
    {
        return Buttons;
    }
}
