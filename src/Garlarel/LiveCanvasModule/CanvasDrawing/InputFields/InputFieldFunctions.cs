using System.Text.RegularExpressions;
using UnityEngine;

namespace Garlarel.LiveCanvasModule.CanvasDrawing.InputFields
{
    public static class InputFieldFunctions
    {
        public static char Validate(char newSymbol)
        {
            if (FloatPattern.IsMatch(newSymbol.ToString()))
            {
                return newSymbol;
            }
                return '\0'; // символ будет удален
        }

        static Regex FloatPattern = new Regex(@"^[0-9]*(?:\,[0-9]*)?$");
    }
}
