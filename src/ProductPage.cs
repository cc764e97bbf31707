/*
 * Shop page for topping up the wallet. Start refreshes the wallet display. ChargeWallet re-reads
 * the balances and asks ChargeWalletAPI for a charge link in the first currency that is short of
 * what the last purchase attempt needed. When the link arrives it is stored in targetURL and
 * chargeWalletButton is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProductPage : MonoBehaviour
{
    public GameObject pleaseChargeDialog;
    public string targetURL;
    public Button chargeWalletButton;
    // Start is called before the first frame update
    void Start()
    {
        ServerHandler.GetClass<GetUserWalletAPI>().UpdateUI();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void ChargeWallet()
    {
        // Both URLs are cleared first, so a link from an earlier request is not reused.
        ServerHandler.GetClass<ChargeWalletAPI>().URL = "";
        targetURL = "";
        ServerHandler.GetClass<GetUserWalletAPI>().GetUserWalletFunc((string str1) =>
        {
            // Balances arrive as strings and are converted with int.Parse.
            int currentUSDT = int.Parse(ServerHandler.GetClass<GetUserWalletAPI>().GetUSDT());
            int currentECG = int.Parse(ServerHandler.GetClass<GetUserWalletAPI>().GetTALDAVIO());

            int remainsUSDT = ServerHandler.GetClass<BuyProductAPI>().needcoin.wallet.usdt;
            int remainsECG = ServerHandler.GetClass<BuyProductAPI>().needcoin.wallet.taldavio;

            Debug.Log(string.Format("currentUSDT={0}    remainsUSDT={1}", currentUSDT, remainsUSDT) + string.Format(" currentECG={0}    remainsECG={1}", currentECG, remainsECG));

            // USDT is checked first, and the other currency only when USDT is enough. The
            // requested amount is the full needed value: needing 10 usdt while holding 4 requests
            // 10, not 6.
            if (remainsUSDT > currentUSDT)
            {
                ServerHandler.GetClass<ChargeWalletAPI>().ChargeWallet(remainsUSDT, MoneyType.usdt, (string str) =>
                {
                    targetURL = ServerHandler.GetClass<ChargeWalletAPI>().URL;
                    chargeWalletButton.interactable = true;
                }, (string str) =>
                {
                    Debug.Log(str);
                });
            }
            else if (remainsECG > currentECG)
            {
                ServerHandler.GetClass<ChargeWalletAPI>().ChargeWallet(remainsECG, MoneyType.taldavio, (string str) =>
                {
                    targetURL = ServerHandler.GetClass<ChargeWalletAPI>().URL;
                    chargeWalletButton.interactable = true;
                }, (string str) =>
                {

                });
            }

        }, (string str1) =>
        {

        });
    }

    public void CloseChargeWallet()
    {
        throw new System.Exception("CloseChargeWallet");
    }

    /// <summary>
    /// Re-fetches the wallet with an empty success handler and a null failure handler.
    /// </summary>
    public void UpdateWallet()
    {
        ServerHandler.GetClass<GetUserWalletAPI>().GetUserWalletFunc((string str) =>
        {
        }, null);
    }
}
