/*
 * Typed coordinates for wall drawing. The XY fields give the next point itself; the distance and
 * angle fields give it from the last point set, the angle in degrees from the x axis toward z.
 * A field left empty counts as 0; the handlers keep CurrentCoordinates up to date as the fields
 * change, and LineButton commits it on Return.
 */
using System;
using System.Globalization;
using Garlarel.LiveCanvasModule.CanvasDrawing.InputFields;
using UnityEngine;
using UnityEngine.UI;

namespace SizeDrawing
{
    public enum CoordinateFieldType
    {
        X,
        Y,
        Distance,
        Angle
    }

    public static class CoordsFieldsShared
    {
        public static LineButton LineDrawing;
    }

    public static class CoordsFieldHandler
    {
        public static Vector3 CurrentCoordinates;

        public static float Read(InputField field) =>
            float.TryParse(field.text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : 0;
    }

    /// <summary>
    /// A coordinate input: selecting it tells the line drawing that typing has started.
    /// </summary>
    public class CoordinateField : MonoBehaviour
    {
        public static event Action<CoordinateFieldType> OnFieldSelected;
        public static InputField StartField;

        public CoordinateFieldType Type;
        public InputField Field;

        private void Start()
        {
            Field.onValidateInput = (text, index, symbol) => InputFieldFunctions.Validate(symbol);
        }

        public void Select()
        {
            Field.Select();
            OnFieldSelected?.Invoke(Type);
        }
    }

    [Serializable]
    public class XYFields
    {
        public InputField X;
        public InputField Y;

        public void Zero()
        {
            X.text = "";
            Y.text = "";
        }

        public void Deselect()
        {
            X.DeactivateInputField();
            Y.DeactivateInputField();
        }
    }

    [Serializable]
    public class DAFields
    {
        public InputField Distance;
        public InputField Angle;

        public void Zero()
        {
            Distance.text = "";
            Angle.text = "";
        }

        public void Deselect()
        {
            Distance.DeactivateInputField();
            Angle.DeactivateInputField();
        }
    }

    public class XYFieldHanlder : IDisposable
    {
        private readonly XYFields _fields;

        public XYFieldHanlder(XYFields fields)
        {
            _fields = fields;
            _fields.X.onValueChanged.AddListener(Changed);
            _fields.Y.onValueChanged.AddListener(Changed);
        }

        private void Changed(string _)
        {
            CoordsFieldHandler.CurrentCoordinates = new Vector3(CoordsFieldHandler.Read(_fields.X), 0, CoordsFieldHandler.Read(_fields.Y));
        }

        public void Dispose()
        {
            _fields.X.onValueChanged.RemoveListener(Changed);
            _fields.Y.onValueChanged.RemoveListener(Changed);
        }
    }

    public class DAFieldHanlder : IDisposable
    {
        private readonly DAFields _fields;

        public DAFieldHanlder(DAFields fields)
        {
            _fields = fields;
            _fields.Distance.onValueChanged.AddListener(Changed);
            _fields.Angle.onValueChanged.AddListener(Changed);
        }

        private void Changed(string _)
        {
            var from = Garlarel.SceneLoader.LoadedBuilding.FloorsBuilder.LastPoint ?? Vector3.zero;
            var angle = CoordsFieldHandler.Read(_fields.Angle) * Mathf.Deg2Rad;
            var distance = CoordsFieldHandler.Read(_fields.Distance);
            CoordsFieldHandler.CurrentCoordinates = from + new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle)) * distance;
        }

        public void Dispose()
        {
            _fields.Distance.onValueChanged.RemoveListener(Changed);
            _fields.Angle.onValueChanged.RemoveListener(Changed);
        }
    }
}

namespace SizeDrawing.Inputs.StaticInputs
{
    /// <summary>
    /// A size field that reads either as an absolute value or relative to the current one.
    /// </summary>
    public class StaticField : MonoBehaviour
    {
        public bool Relative { get; private set; }

        public void SetRelative(bool relative)
        {
            Relative = relative;
        }
    }
}
