/*
 * Drives wall drawing in two modes that take turns. A mouse coroutine previews the wall each frame
 * and sets a point on each left click until Return or Escape. A text coroutine sets one point from
 * the typed coordinate fields when Return is pressed. Selecting a coordinate field stops mouse
 * drawing and starts text entry; after a typed point, text entry tears itself down and calls
 * OnPress, which restarts mouse drawing. Both modes start building on the loaded floor, and Pause
 * and the two Continue methods let other code suspend and resume either coroutine.
 */
using System.Collections;
using UnityEngine;

public class LineButton : UiButton
{
    bool _stopBuilding = true;
    [SerializeField] private SizeDrawing.XYFields _xyFields;
    [SerializeField] private SizeDrawing.DAFields _daFields;
    private UnityEngine.KeyCode[] numberCodes = new KeyCode[] { KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3,
        KeyCode.Alpha4, KeyCode.Alpha5, KeyCode.Alpha6, KeyCode.Alpha7, KeyCode.Alpha8, KeyCode.Alpha9 };

    /// <summary>
    /// Handles of the running coroutines; a non-null _textBuildCoroutine keeps FieldSelected from
    /// starting a second text session.
    /// </summary>
    Coroutine _buildCoroutine;
    Coroutine _textBuildCoroutine;
    PreviewWallCommand _preview;
    SetPointCommand _setPoint;

    protected override void Initialize()
    {
        base.Initialize();
        SizeDrawing.CoordsFieldsShared.LineDrawing = this;
        _preview = new PreviewWallCommand();
        _setPoint = new SetPointCommand();
        SizeDrawing.CoordinateField.OnFieldSelected += FieldSelected;
    }

    private void OnDestroy()
    {
        SizeDrawing.CoordinateField.OnFieldSelected -= FieldSelected;
    }

    private void FieldSelected(SizeDrawing.CoordinateFieldType obj)
    {
        if (_buildCoroutine != null)
            StopCoroutine(_buildCoroutine);

        if (_textBuildCoroutine == null)
            _textBuildCoroutine = StartCoroutine(TextEdit());
    }

    public override void OnPress()
    {
        if (_textBuildCoroutine != null)
        {
            StopCoroutine(_textBuildCoroutine);
            _textBuildCoroutine = null;
        }
        _buildCoroutine = StartCoroutine(MouseEdit());
        base.OnPress();
    }
    
    IEnumerator MouseEdit()
    {
        Garlarel.SceneLoader.LoadedBuilding.FloorsBuilder.StartBuilding();

        // Waits one frame before polling, so a Return, Escape or click already down in the
        // starting frame is not read as input here.
        yield return null;

        _stopBuilding = true;

        while (!Input.GetKeyDown(KeyCode.Return) && !Input.GetKeyDown(KeyCode.Escape))
        {
            if (Input.GetKeyDown(KeyCode.Mouse0))
                _setPoint.Execute();
            _preview.Execute();
            yield return null;
        }

        if (_stopBuilding)
            Garlarel.SceneLoader.LoadedBuilding.FloorsBuilder.StopBuilding();
        _stopBuilding = true;
        OnExit();
    }


    IEnumerator TextEdit()
    {
        yield return null;
        Garlarel.SceneLoader.LoadedBuilding.FloorsBuilder.StartBuilding();
        
        SizeDrawing.XYFieldHanlder xyHandler = new SizeDrawing.XYFieldHanlder(_xyFields);
        SizeDrawing.DAFieldHanlder daHandler = new SizeDrawing.DAFieldHanlder(_daFields);

        
        while(!Input.GetKeyDown(KeyCode.Escape))
        {
            if (Input.GetKeyDown(KeyCode.Return))
            {
                // Commits the point from the fields, then clears both field groups and puts focus
                // back on the start field for the next point.
                _setPoint.ExecuteWithParam(SizeDrawing.CoordsFieldHandler.CurrentCoordinates);
                _xyFields.Zero();
                _daFields.Zero();
                SizeDrawing.CoordinateField.StartField.Select();
                SizeDrawing.CoordinateField.StartField.ActivateInputField();
                break;
            }

            yield return null;
        }

        _xyFields.Deselect();
        _daFields.Deselect();

        xyHandler.Dispose();
        daHandler.Dispose();

        _xyFields.Zero();
        _daFields.Zero();
        SizeDrawing.CoordsFieldHandler.CurrentCoordinates = new Vector3(0,0,0);

        // Both handles are cleared before OnPress, so the next field selection can start a fresh
        // text session.
        if (_buildCoroutine != null)
            StopCoroutine(_buildCoroutine);
        if (_textBuildCoroutine != null)
            StopCoroutine(_textBuildCoroutine);
        _buildCoroutine = null;
        _textBuildCoroutine = null;
        OnExit();
        // OnPress starts mouse drawing again, so typing one point hands control back to the mouse.
        OnPress();
    }

    public override void OnExit()
    {
        if (_buildCoroutine != null)
            StopCoroutine(_buildCoroutine);
        base.OnExit();
    }

    public void Pause()
    {
        if (_buildCoroutine != null)
        {
            StopCoroutine(_buildCoroutine);
            _buildCoroutine = null;
        }
        if (_textBuildCoroutine != null)
        {
            StopCoroutine(_textBuildCoroutine);
            _textBuildCoroutine = null;
        }
    }
    
    public void ContinueOnText()
    {
        _textBuildCoroutine = StartCoroutine(TextEdit());
    }

    public void ContinueOnMouse()
    {
        _buildCoroutine = StartCoroutine(MouseEdit());
    }
}
