using UnityEngine;

/// <summary>
/// Asks for a payment page for the coins still missing in one currency: what the wallet must hold
/// (the buy answer's wallet) less what it holds; its Link button opens targetURL.
/// </summary>
public class ChargeWalletPanel : MonoBehaviour
{
    public string targetURL;

    /// <summary>
    /// moneyType is "USDT" or "TALDAVIO", as NotEnoughMoneyWarning names it.
    /// </summary>
    public void setup(string moneyType)
    {
        gameObject.SetActive(true);
        targetURL = "";
        MoneyType type = moneyType == "USDT" ? MoneyType.usdt : MoneyType.taldavio;
        BuyProductAPI.Wallet mustHave = ServerHandler.GetClass<BuyProductAPI>().needcoin.wallet;
        ServerHandler.GetClass<GetUserWalletAPI>().GetUserWalletFunc((string str1) =>
        {
            GetUserWalletAPI wallet = ServerHandler.GetClass<GetUserWalletAPI>();
            int amount = type == MoneyType.usdt ? mustHave.usdt - int.Parse(wallet.GetUSDT()) : mustHave.taldavio - int.Parse(wallet.GetTALDAVIO());
            ServerHandler.GetClass<ChargeWalletAPI>().ChargeWallet(amount, type, (string str) =>
            {
                targetURL = ServerHandler.GetClass<ChargeWalletAPI>().URL;
            }, (string str) =>
            {
                Debug.Log(str);
            });
        }, (string str1) =>
        {
            Debug.Log(str1);
        });
    }
}
