// Sent by its name as the wallet type: "usdt" or "taldavio".
public enum MoneyType
{
    usdt,
    taldavio
}
