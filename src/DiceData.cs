/*
 * One die's rolled value and used flag; Reset sets -1, unused.
 */
using UnityEngine;

[System.Serializable]
public class DiceData
{
    public string name;
    public int dicenumbers;
    public bool isUsed;
    public void Reset()
    {
        dicenumbers = -1;
        isUsed = false;
    }
}
