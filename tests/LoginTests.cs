using TMPro;
using UnityEngine;
using Xunit;

public class LoginTests : IClassFixture<ServerFixture>
{
    readonly ServerFixture server;
    public LoginTests(ServerFixture server) { this.server = server; }

    [Fact]
    public void SplashShowsVersionThenLoginPanel()
    {
        var settings = TestGame.Settings(server);
        settings.Version = "2.5";
        TestGame.Start(settings);
        // Right after Start, only the splash is up: a version label and a loading bar, with no
        // login button yet.
        string splash = Commands.Show();
        Assert.Contains("version: Version:2.5", splash);
        Assert.Contains("loadingBar: [bar] fill", splash);
        Assert.DoesNotContain("button Login", splash);
        // Five seconds of game time carry the splash over to the login panel, and the version
        // label is gone.
        TestGame.Run("wait 5");
        string login = Commands.Show();
        Assert.Contains("button Login", login);
        Assert.Contains("input Password", login);
        Assert.DoesNotContain("version:", login);
    }

    [Fact]
    public void PhoneNumberValidatorFormatsDigitsAndRefusesLetters()
    {
        var field = new GameObject("phone").AddComponent<TMP_InputField>();
        field.inputValidator = ScriptableObject.CreateInstance<TMP_PhoneNumberValidator>();
        // The letters are dropped and the ten digits are grouped, so "12a3456b7890" becomes "(123)
        // 456-7890".
        field.Append("12a3456b7890");
        Assert.Equal("(123) 456-7890", field.text);
    }

    [Fact]
    public void PressHandlerFiresOnPointerDown()
    {
        TestGame.Start(TestGame.Settings(server));
        int pressed = 0;
        new GameObject("pressMe").AddComponent<PressHandler>().OnPress.AddListener(() => pressed++);
        // The press command finds the object by its name, and the listener must run exactly once.
        TestGame.Run("press pressMe");
        Assert.Equal(1, pressed);
    }

    [Fact]
    public void LoginFetchesAccountAndLoadsMenu()
    {
        var settings = TestGame.Settings(server);
        TestGame.LogIn(settings, "tester@example.com", "password");
        Assert.NotEqual("", PlayerPrefs.GetString("token"));
        Assert.Equal(1000, ServerHandler.GetClass<GetUserWalletAPI>().usdt);
        Assert.Equal(500, ServerHandler.GetClass<GetUserWalletAPI>().taldavio);
        Assert.Equal("tester", ServerHandler.GetClass<GetownDataApi>().username);
        Assert.Equal(3, ServerHandler.GetClass<GetownDataApi>().level);
        Assert.Contains(ServerHandler.GetClass<GetUserProductsApI>().allProduct, p => p.id == 2001);
    }

    [Fact]
    public void WrongPasswordShowsUserNotFoundAndEmptyPasswordSendsNothing()
    {
        TestGame.Start(TestGame.Settings(server));
        // The password is still empty, so clicking Login must neither show an error nor start the
        // spinner.
        TestGame.Run("wait 5", "type email tester@example.com", "click Login");
        Assert.DoesNotContain("UserNotFound", Commands.Show());
        Assert.DoesNotContain("img: [spinner]", Commands.Show());
        TestGame.Run("type Password wrong", "click Login", "wait 1");
        Assert.Contains("UserNotFound: User not found", Commands.Show());
        // Scene 0 is the login scene, so staying there means the wrong password did not log in.
        Assert.Equal(0, EngineHost.sceneIndex);
        Assert.Equal("", PlayerPrefs.GetString("token"));
    }

    [Fact]
    public void SavedTokenLogsInByItselfOnRestart()
    {
        var settings = TestGame.Settings(server);
        TestGame.LogIn(settings, "tester@example.com", "password");
        // The same settings reuse the prefs file that now holds the token, so the restart should
        // reach the menu with no typing.
        TestGame.Start(settings);
        TestGame.Run("wait 6");
        Assert.Equal(1, EngineHost.sceneIndex);
        Assert.Equal("tester", ServerHandler.GetClass<GetownDataApi>().username);
    }

    [Fact]
    public void WorkOfflineLoadsMenuWithoutLoggingIn()
    {
        var settings = TestGame.Settings(server);
        settings.Offline = true;
        TestGame.Start(settings);
        TestGame.Run("wait 6");
        Assert.Equal(1, EngineHost.sceneIndex);
        Assert.Equal("", PlayerPrefs.GetString("token"));
        // With no account loaded, the coin count reads 0 and the menu shows flag0.
        Assert.Contains("teterCoin: 0\n", Commands.Show());
        Assert.Contains("MainMneuPanel/flag: [flag0]", Commands.Show());
        // The server refuses the wallet and the email change with no token: the menu stays and the
        // email is not shown as changed.
        string shown = TestGame.Run("click ShowProfile", "click ShowChangeEmailPanel", "type inputEmail me@example.com", "click UpdateEmail", "wait 3", "show");
        Assert.Contains("Email: \n", shown);
        Assert.Contains("button ShowChangeEmailPanel", shown);
    }

    [Fact]
    public void GuestLoginMakesAnAccount()
    {
        TestGame.Start(TestGame.Settings(server));
        TestGame.Run("wait 5", "click LoginGuest", "wait 1");
        Assert.Equal(1, EngineHost.sceneIndex);
        Assert.StartsWith("Guest", ServerHandler.GetClass<GetownDataApi>().username);
        Assert.Equal(0, ServerHandler.GetClass<GetUserWalletAPI>().usdt);
    }

    [Fact]
    public void DeepLinkTokenLogsInAndOtherQueryDoesNot()
    {
        var settings = TestGame.Settings(server);
        // A query whose action is not login is ignored, and the login panel stays.
        settings.PageUrl = "http://host/?action=other";
        TestGame.Start(settings);
        TestGame.Run("wait 6");
        Assert.Equal(0, EngineHost.sceneIndex);
        Assert.Contains("button Login", Commands.Show());

        settings = TestGame.Settings(server);
        // The token from the URL is saved to PlayerPrefs and used to log in.
        settings.PageUrl = "http://host/?action=login&token=tester-token";
        TestGame.Start(settings);
        TestGame.Run("wait 6");
        Assert.Equal("tester-token", PlayerPrefs.GetString("token"));
        Assert.Equal(1, EngineHost.sceneIndex);
        Assert.Equal("tester", ServerHandler.GetClass<GetownDataApi>().username);
    }

    [Fact]
    public void UnknownSavedTokenIsCleared()
    {
        var settings = TestGame.Settings(server);
        // The prefs file is written straight as JSON, so the game starts with a token the server
        // does not know.
        File.WriteAllText(settings.Prefs, "{\"token\": \"forgotten\"}");
        TestGame.Start(settings);
        TestGame.Run("wait 6");
        // The key is removed, not just set empty.
        Assert.False(PlayerPrefs.HasKey("token"));
        Assert.Equal(0, EngineHost.sceneIndex);
        Assert.Contains("button Login", Commands.Show());
        Assert.DoesNotContain("img: [spinner]", Commands.Show());
    }

    [Fact]
    public void LoadingOverlayOffersRetryThatReloadsScene0()
    {
        var settings = TestGame.Settings(server);
        // Nothing listens on this fresh port, so the saved token's auto-login cannot reach an API.
        settings.Api = "http://127.0.0.1:" + ServerFixture.FreePort() + "/api/";
        File.WriteAllText(settings.Prefs, "{\"token\": \"tester-token\"}");
        TestGame.Start(settings);
        // Just past the splash, the spinner shows and retry is not offered yet; after ten more
        // seconds it is.
        TestGame.Run("wait 5.2");
        Assert.Contains("img: [spinner]", Commands.Show());
        Assert.DoesNotContain("retryButton", Commands.Show());
        TestGame.Run("wait 10");
        Assert.Contains("button retryButton", Commands.Show());
        TestGame.Run("click retryButton", "wait 0.1");
        // Retry goes back to scene 0, where the splash with its version label shows again.
        Assert.Equal(0, EngineHost.sceneIndex);
        Assert.Contains("version: Version:", Commands.Show());
    }

    [Fact]
    public void DialogRunsTheButtonPressed()
    {
        TestGame.Start(TestGame.Settings(server));
        string pressed = "";
        // Passing true gives the ok/cancel pair, so only the cancel button of that pair is shown,
        // and the plain ok is absent.
        Loading.ShowDialog("Leave the match?", true, () => pressed = "ok", () => pressed = "cancel");
        string shown = TestGame.Run("show");
        Assert.Contains("Dialogtext: Leave the match?", shown);
        Assert.Contains("button okCancelRoot_onCancel", shown);
        Assert.DoesNotContain("okRoot_onOk", shown);
        TestGame.Run("click okCancelRoot_onCancel");
        Assert.Equal("cancel", pressed);
        Assert.DoesNotContain("Dialogtext", Commands.Show());
        // Passing false gives a single ok button, so no cancel callback is needed.
        Loading.ShowDialog("Saved.", false, () => pressed = "ok", null);
        TestGame.Run("click okRoot_onOk");
        Assert.Equal("ok", pressed);
        Assert.DoesNotContain("Dialogtext", Commands.Show());
    }

    [Fact]
    public void UserLoginTestBuysProduct2005FromTheWallet()
    {
        TestGame.Start(TestGame.Settings(server));
        string answer = null;
        // Even with empty arguments, the answer names the tester account.
        ServerHandler.GetClass<Login>().UserLoginTest("", "", s => answer = s, null);
        TestGame.Run("wait 1");
        Assert.Contains("tester@example.com", answer);
        // The wallet read at once may or may not show the purchase yet, so either value is
        // accepted until it is fetched again.
        Assert.Contains(ServerHandler.GetClass<GetUserWalletAPI>().usdt, new[] { 800, 1000 });
        // Fetching the wallet again has to show 800.
        ServerHandler.GetClass<GetUserWalletAPI>().GetUserWalletFunc(s => { }, null);
        TestGame.Run("wait 1");
        Assert.Equal(800, ServerHandler.GetClass<GetUserWalletAPI>().usdt);
        Assert.Contains(ServerHandler.GetClass<GetUserProductsApI>().allProduct, p => p.id == 2005);
    }

    [Fact]
    public void BuyingShortOfCoinsAnswersWhatTheWalletMustHold()
    {
        TestGame.LogIn(TestGame.Settings(server), "alice@example.com", "alice-pass");
        string error = null;
        // The first callback is null, so only the error callback reports the refusal.
        ServerHandler.GetClass<BuyProductAPI>().BuyProduct("2005", null, s => error = s);
        TestGame.Run("wait 1");
        Assert.NotNull(error);
        // Besides the error text, needcoin tells how much the wallet must hold for product 2005:
        // 200 usdt and 0 taldavio.
        Assert.Equal(200, ServerHandler.GetClass<BuyProductAPI>().needcoin.wallet.usdt);
        Assert.Equal(0, ServerHandler.GetClass<BuyProductAPI>().needcoin.wallet.taldavio);
    }
}
