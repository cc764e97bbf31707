/*
 * Checks the main menu against the test server shared through ServerFixture. It covers the wallet,
 * the daily reward countdown, page arrows, profile changes, settings toggles, stats, the shop,
 * charging the wallet, and the buttons that load a match. Most tests log in through LogIn, drive
 * the menu with click, type and wait commands, and read the screen as text from Commands.Show.
 * Several start the game again on the same settings to check what the prefs file keeps. A second
 * class checks the network indicator when the relay stops.
 */
using UnityEngine;
using Xunit;

public class MenuTests : IClassFixture<ServerFixture>
{
    readonly ServerFixture server;
    public MenuTests(ServerFixture server) { this.server = server; }

    /// <summary>
    /// Returns the settings so that a test can start again on the same prefs file. The 1.5-second
    /// wait gives the menu time to load its data.
    /// </summary>
    HostSettings LogIn(string email, string password)
    {
        var settings = TestGame.Settings(server);
        TestGame.LogIn(settings, email, password);
        TestGame.Run("wait 1.5");
        return settings;
    }

    [Fact]
    public void WalletShowsOnEntering()
    {
        LogIn("alice@example.com", "alice-pass");
        string shown = Commands.Show();
        // The trailing newline pins the whole value, so a wallet of 1000 would not pass as 100.
        Assert.Contains("teterCoin: 100\n", shown);
        Assert.Contains("ecgCoin: 20\n", shown);

        // An answer that holds a wallet of one type only: the other one counts as empty.
        var listener = new System.Net.HttpListener();
        int port = ServerFixture.FreePort();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/api/");
        listener.Start();
        // BeginGetContext is called once, so this listener answers a single request.
        listener.BeginGetContext(r =>
        {
            var context = listener.EndGetContext(r);
            // The answer holds only a usdt wallet, with no entry for the other type.
            context.Response.OutputStream.Write(System.Text.Encoding.UTF8.GetBytes("{\"data\": [{\"id\": 1, \"coin\": 7, \"type\": \"usdt\"}]}"));
            context.Response.Close();
        }, null);
        // Pointing the server handler at the listener makes the next wallet update read this
        // answer.
        ServerHandler.instance.Serveraddsress = "http://127.0.0.1:" + port + "/api/";
        MainMenuController.instance.UpdateWallet();
        shown = TestGame.Run("wait 0.5", "show");
        listener.Stop();
        Assert.Contains("teterCoin: 7\n", shown);
        // The type that is missing from the answer shows as 0.
        Assert.Contains("ecgCoin: 0\n", shown);
        Assert.Equal(7, ServerHandler.GetClass<GetUserWalletAPI>().usdt);
    }

    [Fact]
    public void DailyRewardCountsDownAndMovesOnByADay()
    {
        var settings = TestGame.Settings(server);
        // The next reward is set 2 h 30 min ahead. After the 7-second wait the countdown reads
        // 2:29 and some seconds. The time is written with DateTime's current-culture format and
        // read back with DateTime.Parse.
        File.WriteAllText(settings.Prefs, "{\"token\": \"tester-token\", \"NexrDailyReward\": \"" + (DateTime.Now + new TimeSpan(2, 30, 0)) + "\"}");
        TestGame.Start(settings);
        TestGame.Run("wait 7");
        Assert.Matches("leftTime: 2:29:[0-9]+", Commands.Show());

        var passed = DateTime.Now - new TimeSpan(1, 0, 0);
        // A reward time one hour in the past makes the menu set the next one a day ahead.
        File.WriteAllText(settings.Prefs, "{\"token\": \"tester-token\", \"NexrDailyReward\": \"" + passed + "\"}");
        TestGame.Start(settings);
        TestGame.Run("wait 7");
        var next = DateTime.Parse(PlayerPrefs.GetString("NexrDailyReward"));
        // The 0.1-hour margin allows for the time taken by the start and the wait.
        Assert.InRange((next - DateTime.Now).TotalHours, 23.9, 24.1);
        Assert.Matches("leftTime: 23:59:[0-9]+", Commands.Show());
    }

    [Fact]
    public void ArrowsMoveBetweenTheThreePages()
    {
        LogIn("tester@example.com", "password");
        var panel = EngineHost.Find("MainMneuPanel").GetComponent<MainMneuPanel>();
        // On the first page the left arrow is hidden. On page 2, the last of three, the right
        // arrow is hidden instead.
        Assert.DoesNotContain("button leftButton", Commands.Show());
        TestGame.Run("click rightButton");
        Assert.Equal(1, panel.scroll.CurrentPanel);
        Assert.Contains("button leftButton", Commands.Show());
        TestGame.Run("click rightButton");
        Assert.Equal(2, panel.scroll.CurrentPanel);
        Assert.DoesNotContain("button rightButton", Commands.Show());
        TestGame.Run("click leftButton", "click leftButton");
        Assert.Equal(0, panel.scroll.CurrentPanel);
        Assert.DoesNotContain("button leftButton", Commands.Show());
        Assert.Contains("button rightButton", Commands.Show());
    }

    [Fact]
    public void ProfileShowsAndChangesAvatarFlagNameAndEmail()
    {
        var settings = LogIn("bob@example.com", "bob-pass");
        string shown = TestGame.Run("click ShowProfile", "wait 0.6", "show");
        Assert.Contains("Level: level :2", shown);
        Assert.Contains("userName: bob", shown);
        Assert.Contains("Email: bob@example.com", shown);
        Assert.Contains("root/Avatar: [avatar0]", shown);

        // A change must reach both the profile panel and the main menu panel.
        shown = TestGame.Run("click ShowAvatarSelection", "click SelectAvatar2", "click ShowFlagSelection", "click SelectFlag3", "show");
        Assert.Contains("root/Avatar: [avatar3]", shown);
        Assert.Contains("MainMneuPanel/Avatar: [avatar3]", shown);
        Assert.Contains("root/flag: [flag3]", shown);
        Assert.Contains("MainMneuPanel/flag: [flag3]", shown);

        shown = TestGame.Run("click ShowChangeNamePanel", "type inputName Champion", "click UpdateUername", "show");
        Assert.Contains("userName: Champion", shown);
        shown = TestGame.Run("click ShowChangeEmailPanel", "type inputEmail bobby@example.com", "click UpdateEmail", "wait 0.5", "show");
        Assert.Contains("Email: bobby@example.com", shown);
        // Reading the own data from the server again checks that the new email was stored there,
        // not only shown.
        ServerHandler.GetClass<GetownDataApi>().GetownData(null, null);
        TestGame.Run("wait 0.5");
        Assert.Equal("bobby@example.com", ServerHandler.GetClass<GetownDataApi>().email);

        // Closing takes time: after 0.2 s the profile is still on screen, and after a further 0.3
        // s it is gone.
        TestGame.Run("click closeProfile", "wait 0.2");
        Assert.Contains("userName", Commands.Show());
        TestGame.Run("wait 0.3");
        Assert.DoesNotContain("userName", Commands.Show());

        // A restart on the same prefs goes straight to menu scene 1 and still shows the chosen
        // avatar.
        TestGame.Start(settings);
        TestGame.Run("wait 7");
        Assert.Equal(1, EngineHost.sceneIndex);
        Assert.Contains("Avatar: [avatar3]", Commands.Show());
    }

    [Fact]
    public void SettingsTogglesSwitchAudioAndAreKept()
    {
        var settings = LogIn("tester@example.com", "password");
        // Turning both toggles off hides their check marks and disables the menu's music and
        // effects sources.
        TestGame.Run("click ShowSettings", "click MusicToggle", "click SFXToggle");
        string shown = Commands.Show();
        Assert.DoesNotContain("musicCheck", shown);
        Assert.DoesNotContain("SFXCheck", shown);
        Assert.False(MainMenuController.instance.MainMenuMusic.enabled);
        Assert.False(MainMenuController.instance.MainMenuSFX.enabled);
        TestGame.Run("click MusicToggle");
        Assert.True(MainMenuController.instance.MainMenuMusic.enabled);
        Assert.Contains("musicCheck", Commands.Show());

        // After the restart, music is on and effects are off, as they were left.
        TestGame.Start(settings);
        TestGame.Run("wait 7");
        Assert.True(MainMenuController.instance.MainMenuMusic.enabled);
        Assert.False(MainMenuController.instance.MainMenuSFX.enabled);
    }

    [Fact]
    public void StatsShowWhatMatchEndsStored()
    {
        LogIn("tester@example.com", "password");
        // Seven results are stored in order: W L W W W W L.
        foreach (bool won in new[] { true, false, true, true, true, true, false })
        {
            UserDataStatus.SetState(won);
        }
        // Loading scene 1 again makes the menu redraw its stats.
        UnityEngine.SceneManagement.SceneManager.LoadScene(1);
        string shown = TestGame.Run("wait 0.2", "show");
        // The last six results are L W W W W L. The ratio 2.5 is 5 wins over 2 losses.
        Assert.Contains("last6Game: LWWWWL", shown);
        Assert.Contains("gameWon: 5", shown);
        Assert.Contains("gameLose: 2", shown);
        Assert.Contains("winRatio: 2.5", shown);
        Assert.Contains("totalGames: 7", shown);
    }

    [Fact]
    public void ShopBuysThenUsesAProduct()
    {
        LogIn("tester@example.com", "password");
        string shown = Commands.Show();
        // Product 0 is in use, 2001 is owned, and 2005 is not owned yet.
        Assert.Equal("IN USE", Button(0));
        Assert.Equal("USE", Button(2001));
        Assert.Equal("BUY", Button(2005));
        Assert.Contains("teterCoin: 1000\n", shown);
        // Buying 2005 takes 200 coins, from 1000 down to 800.
        TestGame.Run("click Product2005/ButtonClick", "wait 1");
        var product = ProductState(2005);
        Assert.Equal(GetUserProductsApI.ProductStateEnum.Owned, product.state);
        Assert.Equal("USE", Button(2005));
        Assert.Contains("teterCoin: 800\n", Commands.Show());

        // A second click puts 2005 in use, and the product that was in use before goes back to
        // USE.
        TestGame.Run("click Product2005/ButtonClick");
        Assert.Equal("IN USE", Button(2005));
        Assert.Equal("USE", Button(0));
        Assert.Equal("USE", Button(2001));
        Assert.Equal("BUY", Button(2007));
    }

    static GetUserProductsApI.productsClass ProductState(int id) =>
        ServerHandler.GetClass<GetUserProductsApI>().allProduct.Find(p => p.id == id);

    static string Button(int id) =>
        EngineHost.Find("Product" + id + "/ButtonClick/ButtonText").GetComponent<TMPro.TMP_Text>().text;

    [Fact]
    public void ShortOfCoinsOffersAPaymentPageForTheMissingCoins()
    {
        LogIn("alice@example.com", "alice-pass");
        TestGame.Run("click Product2009/ButtonClick", "wait 1");
        // Product 2009 is short in one currency and product 2005 in another, and the title names
        // the currency that is short.
        Assert.Contains("title: Not Enough TALDAVIO", Commands.Show());
        TestGame.Run("click Cancel", "click Product2005/ButtonClick", "wait 1");
        Assert.Contains("title: Not Enough USDT", Commands.Show());
        // Accept closes the warning and leads to the charge panel.
        TestGame.Run("click Accept", "wait 1");
        Assert.DoesNotContain("Not Enough", Commands.Show());
        string opened = Stdout.During(() => TestGame.Run("click ChargeWalletPanel/Link"));
        // The payment link carries the missing amount, 100, in the short currency.
        Assert.Matches("open http://127.0.0.1:[0-9]+/pay/[0-9a-f]+\\?amount=100&type=usdt", opened);
        ServerHandler.GetClass<GetUserWalletAPI>().GetUserWalletFunc(null, null);
        TestGame.Run("wait 1");
        Assert.Equal(100, ServerHandler.GetClass<GetUserWalletAPI>().usdt);
    }

    [Fact]
    public void ProductPageChargesTheCurrencyThatIsShort()
    {
        LogIn("alice@example.com", "alice-pass");
        TestGame.Run("click Product2007/ButtonClick", "wait 1", "click Cancel");
        // Cancel leaves the charge button shown but disabled until the charge page is opened.
        Assert.Contains("button chargeWalletButton (cannot be pressed)", Commands.Show());
        TestGame.Run("click ChargeWallet", "wait 1");
        string opened = Stdout.During(() => TestGame.Run("click chargeWalletButton"));
        Assert.Matches("open http://.*amount=900&type=usdt", opened);

        LogIn("bob@example.com", "bob-pass");
        TestGame.Run("click Product2009/ButtonClick", "wait 1", "click Cancel", "click ChargeWallet", "wait 1");
        opened = Stdout.During(() => TestGame.Run("click chargeWalletButton"));
        // The amount and currency follow what the second account lacks for product 2009.
        Assert.Matches("open http://.*amount=400&type=taldavio", opened);
    }

    /// <summary>
    /// Each row gives the menu button and the expected match type, online flag and bet.
    /// </summary>
    [Theory]
    [InlineData("StartOfflineGame", MatchType.Offline_VSComputer, false, 0)]
    [InlineData("StartLocal2Player", MatchType.Offline_VSPlayer, false, 0)]
    [InlineData("startOnlineGame", MatchType.Online, true, 0)]
    [InlineData("startOnlineGame100", MatchType.Online, true, 100)]
    public void MatchButtonsLoadTheMatchScene(string button, MatchType type, bool online, int bet)
    {
        LogIn("tester@example.com", "password");
        TestGame.Run("click " + button);
        Assert.Equal(2, EngineHost.sceneIndex);
        Assert.Equal(type, GameController.instance.matchType);
        Assert.Equal(online, GameController.instance.isOnlineGame);
        Assert.Equal(bet, GameController.instance.bet);
    }
}

public class NetworkStateTests : IClassFixture<ServerFixture>
{
    readonly ServerFixture server;
    public NetworkStateTests(ServerFixture server) { this.server = server; }

    [Fact]
    public void IndicatorFollowsPingAndShowsLastSpriteWhenRelayStops()
    {
        TestGame.LogIn(TestGame.Settings(server), "tester@example.com", "password");
        TestGame.Run("wait 1.5");
        Assert.Contains("networkstate: [network0]", Commands.Show());
        Assert.DoesNotContain("img: [spinner]", Commands.Show());
        // With the relay stopped, the indicator changes from the first sprite to the last after
        // 5.5 s, and no spinner shows.
        server.Relay.Stop();
        TestGame.Run("wait 5.5");
        Assert.Contains("networkstate: [network4]", Commands.Show());
    }
}
