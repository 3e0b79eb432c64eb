/*
 * Runs the assigned command whenever a UI event invokes OnClick.
 */
using UnityEngine;

public class AbstractButtonHandler : MonoBehaviour
{
    public AbstractCommand AbstractCommand;

    public void OnClick()
    {
        AbstractCommand.Execute();
    }
}
