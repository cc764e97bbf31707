using UnityEngine;

/// <summary>
/// Asks for a payment page for the coins still missing in one currency; its Link button opens
/// targetURL.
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
        BuyProductAPI.Wallet missing = ServerHandler.GetClass<BuyProductAPI>().needcoin.wallet;
        int amount = type == MoneyType.usdt ? missing.usdt : missing.taldavio;
        ServerHandler.GetClass<ChargeWalletAPI>().ChargeWallet(amount, type, (string str) =>
        {
            targetURL = ServerHandler.GetClass<ChargeWalletAPI>().URL;
        }, (string str) =>
        {
            Debug.Log(str);
        });
    }
}
