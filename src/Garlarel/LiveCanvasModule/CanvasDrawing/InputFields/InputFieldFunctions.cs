using System.Text.RegularExpressions;
using UnityEngine;

namespace Garlarel.LiveCanvasModule.CanvasDrawing.InputFields
{
    public static class InputFieldFunctions
    {
        public static char MyValidate(char newSymbol)
        {
            if (FloatSort.IsMatch(newSymbol.ToString()))
            {
                return newSymbol;
            }
                return '\0'; // символ будет удален
        }

        static Regex FloatSort = new Regex(@"^[0-9]*(?:\,[0-9]*)?$");
    }
}
