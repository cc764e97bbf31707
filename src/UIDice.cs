using UnityEngine;
using UnityEngine.UI;

// responsible for showing numbers //
public class UIDice : MonoBehaviour
{
    public Sprite[] DiceNumbers;
    public Image[] Dice;


    // Start is called before the first frame update
    void Start()
    {
        HideAll();
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// diceNumber 1 maps to the first sprite and -1 hides the die. 0 or a value past the sprite
    /// count throws.
    /// </summary>
    public void Set(int diceID,int diceNumber)
    {
        if (diceNumber == -1)
        {
            Dice[diceID].gameObject.SetActive(false);
            return;
        }
        Dice[diceID].gameObject.SetActive(true);

        Dice[diceID].sprite = DiceNumbers[diceNumber-1];
    }

    public void HideAll()
    {
        for (int i = 0; i < Dice.Length; i++)
        {
            Dice[i].gameObject.SetActive(false);
        }
    }

    public void Hide(int id)
    {
        Dice[id].gameObject.SetActive(false);
    }

    public void Show(int id)
    {
        Dice[id].gameObject.SetActive(true);
    }
}
