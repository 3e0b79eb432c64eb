/*
 * Passes each change of the toggle to the StaticField on the same object, which sets its relative
 * mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class SizeDrawRelativeControl: MonoBehaviour
{
    public Toggle RelativeToggle;

    private SizeDrawing.Inputs.StaticInputs.StaticField _field;

    private void Start()
    {
        _field = GetComponent<SizeDrawing.Inputs.StaticInputs.StaticField>();
        if (_field == null)
        {
            // Start throws if that field is absent, so in that case the toggle listener is never
            // added.
            throw new System.Exception();
        }

        RelativeToggle.onValueChanged.AddListener((x) => ChangeRelativeMode(x));
    }

    protected void ChangeRelativeMode(bool x)
    {
        Debug.Log($"Set relative: {x}");
        _field.SetRelative(x);
    }
}
