// Stand-in for TextMesh Pro: text components, and an input field whose typed characters go
// through its inputValidator when it has one.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text { }

    public abstract class TMP_InputValidator : ScriptableObject
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }

    public class TMP_InputField : UnityEngine.UI.Selectable
    {
        public string text = "";
        public TMP_InputValidator inputValidator;
        public int caretPosition;

        /// <summary>Types characters at the end, as a user does.</summary>
        public void Append(string input)
        {
            foreach (char c in input)
            {
                if (inputValidator != null)
                {
                    string t = text;
                    int pos = caretPosition;
                    inputValidator.Validate(ref t, ref pos, c);
                    text = t;
                    caretPosition = pos;
                }
                else
                {
                    text += c;
                    caretPosition = text.Length;
                }
            }
        }
    }
}
