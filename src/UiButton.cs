/*
 * Radio-style toggle: pressing an unselected button deselects every selected registered button and
 * then selects this one, while pressing a selected one only deselects it. Selection swaps colors,
 * painting the image and the label in opposite colors. Buttons join the shared registry in Start.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class UiButton : MonoBehaviour, IPointerDownHandler
{
    public Color SelectedColor;
    public Color NormalColor;

    private Image Image;
    private Text Text;

    private bool Selected = false;

    private void Start()
    {
        Initialize();
    }

    protected virtual void Initialize()
    {
        ButtonsContainer.Registry(this);
        Image = GetComponent<Image>();
        Image.color = NormalColor;
        Text = GetComponentInChildren<Text>();

        if(Text == null)
        {
            // A missing label is only logged; the button still works because ChangeColor skips a
            // null Text.
            Debug.LogError("There is no label on button: " + gameObject.name);
        }

        ChangeColor(false);
        Selected = false;

    }

    public void OnPointerDown(PointerEventData eventData)
    {
        HandleClick();
    }

    public virtual void HandleClick()
    {
        if (!Selected)
        {
            // Every registered button that is currently selected gets OnExit before this one is
            // pressed.
            foreach(var button in ButtonsContainer.GetButtons())
            {
                if (button.Selected)
                {
                    button.OnExit();
                }
            }
            OnPress();
        }
        else
        {
            OnExit();
        }
    }

    public virtual void OnPress()
    {
        ChangeColor(true);
        Selected = true;
    }

    public virtual void OnExit()
    {
        ChangeColor(false);
        Selected = false;
    }

    protected void ChangeColor(bool selected)
    {
        Image.color = selected ? SelectedColor : NormalColor;

        if (Text != null)
        {
            // The label takes the reverse pair, so label and background always swap colors
            // together.
            Text.color = selected ? NormalColor : SelectedColor;
        }
    }
}
