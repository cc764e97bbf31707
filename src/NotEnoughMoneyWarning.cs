using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
#region Class NotEnoughMoneyWarning
public class NotEnoughMoneyWarning : MonoBehaviour
{
    public TMP_Text title;
    public TMP_Text description;

    public string moneyType;
    public Button Accept;

    // Start is called before the first frame update
    void Start()

    {
    }
    public void Setup( string _moneyType)
    {
        moneyType = _moneyType;
        gameObject.SetActive(false); // shown already: OnEnable runs again for this money type
        gameObject.SetActive(true);
    }

    void OnEnable()
    {
        Accept.onClick.RemoveAllListeners();

        Accept.onClick.AddListener(()=> { MainMenuController.instance.chargeWallet.setup(moneyType); this.gameObject.SetActive(false); });


        title.text = "Not Enough " + moneyType.ToUpper();

        description.text = "You have not enough " + moneyType.ToUpper() +" to buy this item\nDo you want to charge your wallet?";
    }
    // Update is called once per frame
    void Update()
    {
       
    }
}
#endregion
