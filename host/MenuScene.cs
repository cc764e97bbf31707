/*
 * Builds scene 1 in code. It sets up the menu controller with its music and click sounds, and the
 * main panel with its coin texts, network sprites and three pages under a scroll snap. The play
 * page gets the match buttons, the shop page one product per Catalogue entry, and the stats page
 * its texts. It also builds the hidden profile and settings pages and the not-enough-money and
 * charge-wallet panels. Most of these panels are built inactive and are reached through fields on
 * MainMenuController or the panel.
 */
using System.Linq;
using DanielLochner.Assets.SimpleScrollSnap;
using UnityEngine;
using B = Build;

/// <summary>Scene 1: the main menu with its three pages (play, shop, stats), profile, settings and
/// the wallet panels.</summary>
public static class MenuScene
{
    /// <summary>The shop's catalogue, as the scene holds it: id, title, USDT price, TALDAVIO price.</summary>
    public static readonly (int id, string title, int usdt, int taldavio)[] Catalogue =
    {
        (0, "Default board", 0, 0), (2001, "Oak board", 0, 50), (2005, "Marble board", 200, 0),
        (2007, "Gold board", 900, 0), (2009, "Night board", 0, 400)
    };

    public static void Build(HostSettings settings)
    {
        // The menu controller gets two audio sources, one for music and one for clicks.
        var menuObject = B.Obj("MainMenuController");
        var menu = menuObject.AddComponent<MainMenuController>();
        menu.MainMenuMusic = B.Comp<AudioSource>("MainMenuMusic", menuObject);
        menu.MainMenuMusic.clip = new AudioClip("menu-music");
        menu.MainMenuSFX = B.Comp<AudioSource>("MainMenuSFX", menuObject);
        menu.MainMenuSFX.clip = new AudioClip("click");

        var panelObject = B.Obj("MainMneuPanel");
        var panel = panelObject.AddComponent<MainMneuPanel>();
        panel.teterCoin = B.Tmp("teterCoin", panelObject);
        panel.ecgCoin = B.Tmp("ecgCoin", panelObject);
        panel.leftTime = B.Tmp("leftTime", panelObject);
        panel.networkstate = B.Img("networkstate", panelObject);
        // Five network-state sprites, network0 to network4.
        panel.NetworkStateSprites = B.Sprites("network", 5);
        panel.Avatar = B.Img("Avatar", panelObject);
        panel.flag = B.Img("flag", panelObject);
        // The left arrow starts inactive while the right one is active.
        panel.leftButton = B.Btn("leftButton", panelObject, panel.gotoprevPannel, false).gameObject;
        panel.rightButton = B.Btn("rightButton", panelObject, panel.gotonextPannel).gameObject;
        B.Btn("ShowProfile", panelObject, menu.ShowProfile);
        B.Btn("ShowSettings", panelObject, menu.ShowSettings);
        panel.scroll = B.Comp<SimpleScrollSnap>("scroll", panelObject);
        var playPage = B.Obj("PlayPage", panel.scroll.gameObject);
        var shopPage = B.Obj("ShopPage", panel.scroll.gameObject);
        var statsPage = B.Obj("StatsPage", panel.scroll.gameObject);
        // The same three pages, in play, shop, stats order, go both to the panel's list and to the
        // scroll's array.
        panel.MenuPages = new[] { playPage, shopPage, statsPage }.ToList();
        panel.scroll.panels = panel.MenuPages.ToArray();

        var photon = B.Obj("PhotonHandlerBackgammon").AddComponent<PhotonHandlerBackgammon>();
        // The relay host and port come from the host settings through Game.RelaySettings.
        photon.StandardSetting = Game.RelaySettings();

        var runMatch = playPage.AddComponent<RunMatchController>();
        B.Btn("StartOfflineGame", playPage, runMatch.StartOfflineGame);
        B.Btn("StartLocal2Player", playPage, runMatch.StartLocal2Player);
        B.Btn("startOnlineGame", playPage, runMatch.startOnlineGame);
        // A second online button calls the same method with the argument 100.
        B.Btn("startOnlineGame100", playPage, () => runMatch.startOnlineGame(100));

        var productPage = shopPage.AddComponent<ProductPage>();
        productPage.pleaseChargeDialog = B.Obj("pleaseChargeDialog", shopPage, false);
        B.Btn("ChargeWallet", shopPage, productPage.ChargeWallet);
        productPage.chargeWalletButton = B.Btn("chargeWalletButton", shopPage, null);
        // The charge button starts not interactable and has no listener from Btn. The Link's open
        // call is added just below.
        productPage.chargeWalletButton.interactable = false;
        var productLink = productPage.chargeWalletButton.gameObject.AddComponent<Link>();
        productLink.productPage = productPage;
        productPage.chargeWalletButton.onClick.AddListener(productLink.OpenLinkJSPlugin);
        // Each catalogue entry becomes an object named "Product" plus its id, with a title, a
        // button and two price texts. For example, 2001 gives Product2001, titled "Oak board",
        // with the prices 0 and 50.
        foreach (var (id, title, usdt, taldavio) in Catalogue)
        {
            var productObject = B.Obj("Product" + id, shopPage);
            var product = productObject.AddComponent<ProdductData>();
            product.productID = id;
            product.title = title;
            B.Tmp("title", productObject, title);
            var button = B.Btn("ButtonClick", productObject, product.ButtonClick);
            // The button's label is a child of the button object, not of the product object.
            product.ButtonText = B.Tmp("ButtonText", button.gameObject);
            product.USDTButtonText = B.Tmp("USDTButtonText", productObject, usdt + " USDT");
            product.ECGButtonText = B.Tmp("ECGButtonText", productObject, taldavio + " TALDAVIO");
        }

        var stats = statsPage.AddComponent<UserDataStatus>();
        stats.last6Game = B.Tmp("last6Game", statsPage);
        stats.gameWon = B.Tmp("gameWon", statsPage);
        stats.gameLose = B.Tmp("gameLose", statsPage);
        stats.winRatio = B.Tmp("winRatio", statsPage);
        stats.totalGames = B.Tmp("totalGames", statsPage);

        BuildProfile(menu, panel);
        BuildSettings(menu);

        var warningObject = B.Obj("NotEnoughMoneyWarning", null, false);
        var warning = warningObject.AddComponent<NotEnoughMoneyWarning>();
        warning.title = B.Tmp("title", warningObject);
        warning.description = B.Tmp("description", warningObject);
        warning.Accept = B.Btn("Accept", warningObject, null);
        // Cancel only hides the warning. Accept gets no listener here.
        B.Btn("Cancel", warningObject, () => warningObject.SetActive(false));
        menu.noMoneyCarging = warning;

        var chargeObject = B.Obj("ChargeWalletPanel", null, false);
        menu.chargeWallet = chargeObject.AddComponent<ChargeWalletPanel>();
        var chargeLink = B.Obj("Link", chargeObject).AddComponent<Link>();
        chargeLink.chargeWalletPanel = menu.chargeWallet;
        // The Link's button is added directly rather than through Btn, so it shows up under the
        // name "Link".
        chargeLink.gameObject.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(chargeLink.OpenLinkJSPlugin);
        B.Btn("Close", chargeObject, () => chargeObject.SetActive(false));
    }

    /// <summary>
    /// Builds the profile page and its background, both inactive. Avatar and flag pickers, name and
    /// email change panels, and a close button sit under its root.
    /// </summary>
    static void BuildProfile(MainMenuController menu, MainMneuPanel panel)
    {
        var background = B.Obj("profileBackground", null, false);
        var page = B.Obj("ProfilePage", null, false);
        var profile = page.AddComponent<ProfileController>();
        menu.profile = page;
        profile.bakground = background;
        profile.root = B.Obj("root", page);
        var root = profile.root;
        profile.userName = B.Tmp("userName", root);
        profile.Email = B.Tmp("Email", root);
        profile.Level = B.Tmp("Level", root);
        profile.coins = B.Tmp("coins", root);
        profile.Avatar = B.Img("Avatar", root);
        profile.flag = B.Img("flag", root);
        // The profile is given the main panel's own avatar and flag images.
        profile.AvatarInMainMenu = panel.Avatar;
        profile.FlagInMainMenu = panel.flag;
        B.Btn("ShowAvatarSelection", root, profile.ShowAvatarSelection);
        profile.AvatarSelection = B.Obj("AvatarSelection", root, false);
        for (int i = 0; i < 5; i++)
        {
            // The for loop has one shared i, so each lambda captures its own copy. Without the
            // copy, every button would select 5.
            int id = i;
            B.Btn("SelectAvatar" + id, profile.AvatarSelection, () => profile.SelectAvatar(id));
        }
        profile.flagSelection = B.Obj("flagSelection", root, false);
        // The flag picker is opened by activating it directly, whereas the avatar picker goes
        // through ShowAvatarSelection.
        B.Btn("ShowFlagSelection", root, () => profile.flagSelection.SetActive(true));
        for (int i = 0; i < 5; i++)
        {
            int id = i;
            B.Btn("SelectFlag" + id, profile.flagSelection, () => profile.SelectFlag(id));
        }
        B.Btn("ShowChangeNamePanel", root, profile.ShowChangeNamePanel);
        profile.ChangeNamePanel = B.Obj("ChangeNamePanel", root, false);
        profile.usernameinChangeProfile = B.Tmp("usernameinChangeProfile", profile.ChangeNamePanel);
        profile.inputName = B.Input("inputName", profile.ChangeNamePanel);
        B.Btn("UpdateUername", profile.ChangeNamePanel, profile.UpdateUername);
        B.Btn("ShowChangeEmailPanel", root, profile.ShowChangeEmailPanel);
        profile.ChangeEmailPanel = B.Obj("ChangeEmailPanel", root, false);
        profile.EmailinChangeProfile = B.Tmp("EmailinChangeProfile", profile.ChangeEmailPanel);
        profile.inputEmail = B.Input("inputEmail", profile.ChangeEmailPanel);
        B.Btn("UpdateEmail", profile.ChangeEmailPanel, profile.UpdateEmail);
        B.Btn("closeProfile", root, profile._close);
    }

    /// <summary>
    /// Builds the settings page and its background, both inactive, with two check images and
    /// buttons that toggle music and sound effects or close the page.
    /// </summary>
    static void BuildSettings(MainMenuController menu)
    {
        var background = B.Obj("settingsBackground", null, false);
        var page = B.Obj("SettingsPage", null, false);
        var settings = page.AddComponent<Settings>();
        menu.settings = page;
        settings.bakground = background;
        settings.root = B.Obj("root", page);
        settings.musicCheck = B.Img("musicCheck", settings.root, "check").gameObject;
        settings.SFXCheck = B.Img("SFXCheck", settings.root, "check").gameObject;
        B.Btn("MusicToggle", settings.root, settings.MusicToggle);
        B.Btn("SFXToggle", settings.root, settings.SFXToggle);
        B.Btn("closeSettings", settings.root, settings._close);
    }
}
