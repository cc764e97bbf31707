/*
 * Formats digits typed into a TextMeshPro input field as a phone number shaped like (123)
 * 456-7890, 14 characters in all. Validate rejects any non-digit, then picks the step that matches
 * the current text length. It appends the digit along with any bracket, space or hyphen due at
 * that point, and moves the caret past what was added.
 */
namespace TMPro
{
    using UnityEngine;

    [System.Serializable]
    public class TMP_PhoneNumberValidator : TMP_InputValidator
    {
        /// <summary>
        /// Both text and pos are changed in place. Once text has 14 or more characters no case
        /// appends, so the text stays as it is and pos ends at 14, though the digit is still
        /// returned.
        /// </summary>
        public override char Validate(ref string text, ref int pos, char ch)
        {
            Debug.Log("Trying to validate...");
            //Didnt allow data other than number between 0-9
            if (ch < '0' || ch > '9') { return '\0'; }

            // Because i runs up to s inclusive, every case overwrites pos, and only case i == s
            // both appends and sets the final caret. For "(555", s is 4, so case 4 gives "(555) 5"
            // and pos 7.
            for (int i = 0, s = text.Length; i < s + 1; i++)
            {
                switch (i)
                {
                    //first point
                    case 0:
                        // Empty text gets the opening bracket first, so the digit sits at index 1
                        // and the caret at 2.
                        if (i == s) text = "(" + ch;
                        pos = 2; break;
                    case 1:
                        if (i == s) text = text + ch;
                        pos = 2; break;
                    case 2:
                        if (i == s) text = text + ch;
                        pos = 3; break;
                    case 3:
                        // The third area-code digit closes the group with ") ", taking the text to
                        // 6 characters.
                        if (i == s) text = text + ch + ") ";
                        pos = 6; break;
                    //second point
                    case 4:
                        // Cases 4, 5 and 9 cover text of those lengths that lacks the separator
                        // due next, and add it before the digit.
                        if (i == s) text = text + ") " + ch;
                        pos = 7; break;
                    case 5:
                        if (i == s) text = text + " " + ch;
                        pos = 7; break;
                    case 6:
                        if (i == s) text = text + ch;
                        pos = 7; break;
                    case 7:
                        if (i == s) text = text + ch;
                        pos = 8; break;
                    case 8:
                        // At length 8 the digit ends the middle group and a hyphen follows, so the
                        // last four digits start at index 10.
                        if (i == s) text = text + ch + "-";
                        pos = 10; break;
                    //third point
                    case 9:
                        if (i == s) text = text + "-" + ch;
                        pos = 11; break;
                    case 10:
                        if (i == s) text = text + ch;
                        pos = 11; break;
                    case 11:
                        if (i == s) text = text + ch;
                        pos = 12; break;
                    case 12:
                        if (i == s) text = text + ch;
                        pos = 13; break;
                    case 13:
                        if (i == s) text = text + ch;
                        pos = 14; break;
                }
            }

            return ch;
        }
    }
}
