/*
 * Shows the current floor index in the attached Text and stores it in the static CurrFloor for
 * other code.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class FloorDisplayer : MonoBehaviour
{
    public static FloorDisplayer Instance;
    public static int CurrFloor;
    private Text Text;

    void Start()
    {
        Instance = this;
        Text = GetComponent<Text>();
    }

    public void UpdateText(int floorIndex)
    {
        Text.text = floorIndex.ToString();
        CurrFloor = floorIndex;
    }
}
