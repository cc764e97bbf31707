/*
 * Opens a URL in the browser, taking it from whichever of the product page or wallet panel is
 * assigned; the wallet panel's URL wins if both are set.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class Link : MonoBehaviour
{
    public ProductPage productPage;
    public ChargeWalletPanel chargeWalletPanel;

    public string targetURL;
    [DllImport("__Internal", EntryPoint = "openWindow")]
    private static extern void openWindow(string url);

    public void OpenLinkJSPlugin()
    {
        if(productPage!=null)
            targetURL = productPage.targetURL;
        if (chargeWalletPanel != null)
            targetURL = chargeWalletPanel.targetURL;
        Application.OpenURL(targetURL);
    }
}
