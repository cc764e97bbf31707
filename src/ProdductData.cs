/*
 * Drives one shop item's button. Its label follows this product's state in
 * GetUserProductsApI.allProduct and is refreshed whenever OnallProductChanged fires. Clicking buys
 * an item in state none through BuyProductAPI, or makes an owned item the Onboard one. Either way
 * the click raises OnallProductChanged so every item button relabels.
 */
using Photon.Pun;
using TMPro;
using UnityEngine;

public class ProdductData : MonoBehaviour
{
    public enum MyEnum
    {
        Using,
        Use,
        Buy,
    }

    public class Wallet
    {
        public int usdt;
        public int ecg;
    }

    public class Root
    {
        public Wallet wallet;
    }


    public int productID;
    public string title;
    public Sprite icon;
    public TextMeshProUGUI ButtonText;
    public TextMeshProUGUI USDTButtonText;
    public TextMeshProUGUI ECGButtonText;

    public GetUserProductsApI.ProductStateEnum state;
    // Start is called before the first frame update
    void Start()
    {
        // Subscribes before the first label update so later list changes also refresh this button.
        ServerHandler.GetClass<GetUserProductsApI>().OnallProductChanged += UpdateState;

        UpdateState();
    }

    public void UpdateState()
    {
        // Looks the product up by productID; if it is missing from the list, the label falls back
        // to "BUY".
        GetUserProductsApI.productsClass product = ServerHandler.GetClass<GetUserProductsApI>().allProduct.Find((GetUserProductsApI.productsClass r) => {
            return r.id == productID;
        });
        if (product != null)
        {
            state = product.state;
           
            if (state == GetUserProductsApI.ProductStateEnum.Owned)
            {
                this.ButtonText.text = "USE";
            }
            if (state == GetUserProductsApI.ProductStateEnum.Onboard)
            {
                this.ButtonText.text = "IN USE";
            }
            // Only Owned, Onboard and none set a label; any other state keeps the previous text.
            if (state == GetUserProductsApI.ProductStateEnum.none)
                this.ButtonText.text = "BUY";
        }
        else
        {
            this.ButtonText.text = "BUY";
        }

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ButtonClick()
    {
        if (state == GetUserProductsApI.ProductStateEnum.none)
        {
            // On success the label and wallet are refreshed. On failure the top-up dialog is told
            // "USDT" if the needed usdt is nonzero, otherwise "TALDAVIO".
            ServerHandler.GetClass<BuyProductAPI>().BuyProduct(productID.ToString(), (string str) =>
            {
                UpdateState();
                MainMenuController.instance.UpdateWallet();
            }, (str) =>
            {
                Debug.Log(str);
                MainMenuController.instance.noMoneyCarging.Setup(ServerHandler.GetClass<BuyProductAPI>().needcoin.wallet.usdt != 0 ? "USDT" : "TALDAVIO");
            });
        }
        else if (state == GetUserProductsApI.ProductStateEnum.Owned)
        {
            // The current Onboard product, if any (?.), goes back to Owned before this one is
            // marked Onboard, so at most one is Onboard. This changes the local list only.
            ServerHandler.GetClass<GetUserProductsApI>().allProduct.Find((GetUserProductsApI.productsClass r) => {
                return r.state == GetUserProductsApI.ProductStateEnum.Onboard;
            })?.state = GetUserProductsApI.ProductStateEnum.Owned;
            ServerHandler.GetClass<GetUserProductsApI>().allProduct.Find((GetUserProductsApI.productsClass r) => {
                return r.id == productID;
            }).state = GetUserProductsApI.ProductStateEnum.Onboard;
        }
        // Runs in every branch, including before a purchase completes; the purchase callback then
        // refreshes this label again.
        ServerHandler.GetClass<GetUserProductsApI>().OnallProductChanged();
    }


}
