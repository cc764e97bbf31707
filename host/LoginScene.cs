/*
 * Builds scene 0 in code. It sets up the server and own-data components from the settings, the
 * objects marked to last across scenes, the loading overlay with its dialog, the splash with its
 * loading bar, and the hidden login panel. The splash controller's finish event hides the splash
 * and shows the login panel, so login becomes reachable only after loading ends.
 */
using System.Linq;
using UnityEngine;

/// <summary>Scene 0: the splash, the login panel, and what lasts across scenes.</summary>
public static class LoginScene
{
    public static void Build(HostSettings settings)
    {
        // global:: is needed because this class's own Build method would otherwise hide the Build
        // helper class.
        var server = global::Build.Obj("ServerHandler");
        var handler = server.AddComponent<ServerHandler>();
        handler.Serveraddsress = settings.Api;
        handler.workOffline = settings.Offline;
        var own = server.AddComponent<GetownDataApi>();
        // Six avatar sprites, avatar0 to avatar5, and five flag sprites, flag0 to flag4.
        own.AllAvatars = global::Build.Sprites("avatar", 6).ToList();
        own.Flags = global::Build.Sprites("flag", 5).ToList();

        global::Build.Comp<urlchecker>("urlchecker");

        var gameController = global::Build.Obj("GameController");
        gameController.AddComponent<GameController>();
        // dontdestroy goes on the game controller and on the loading overlay, which the summary
        // names as what lasts across scenes.
        gameController.AddComponent<dontdestroy>();

        var loadingObject = global::Build.Obj("Loading");
        loadingObject.AddComponent<dontdestroy>();
        var loading = loadingObject.AddComponent<Loading>();
        // Root and dialogboxRoot start inactive. The overlay's spinner, retry button and dialog
        // texts sit under them, so they are hidden until a root is shown.
        loading.Root = global::Build.Obj("Root", loadingObject, false);
        loading.img = global::Build.Img("img", loading.Root, "spinner").gameObject;
        loading.Speed = new Vector3(0, 0, -180);
        loading.retryButton = global::Build.Btn("retryButton", loading.Root, null, false);
        loading.timeOut = 10;
        loading.dialogboxRoot = global::Build.Obj("dialogboxRoot", loadingObject, false);
        loading.Dialogtext = global::Build.Tmp("Dialogtext", loading.dialogboxRoot);
        loading.okRoot = global::Build.Obj("okRoot", loading.dialogboxRoot);
        loading.okRoot_onOk = global::Build.Btn("okRoot_onOk", loading.okRoot, null);
        loading.okCancelRoot = global::Build.Obj("okCancelRoot", loading.dialogboxRoot);
        loading.okCancelRoot_onOK = global::Build.Btn("okCancelRoot_onOK", loading.okCancelRoot, null);
        loading.okCancelRoot_onCancel = global::Build.Btn("okCancelRoot_onCancel", loading.okCancelRoot, null);

        var splash = global::Build.Obj("Splash");
        var loadingController = splash.AddComponent<LoadingContoller>();
        loadingController.loadingBar = global::Build.Img("loadingBar", splash, "bar");
        loadingController.version = global::Build.Tmp("version", splash);
        loadingController.speed = 0.2f;

        // The panel starts inactive and is shown only by the splash's finish listener below.
        var loginPanel = global::Build.Obj("LoginPanel", null, false);
        var login = loginPanel.AddComponent<Loginage>();
        login.email = global::Build.Input("email", loginPanel);
        login.Password = global::Build.Input("Password", loginPanel);
        login.UserNotFound = global::Build.Tmp("UserNotFound", loginPanel, "User not found", false).gameObject;
        // Login and LoginGuest are wired straight to the panel's methods. The email and Password
        // fields are filled through the type command.
        global::Build.Btn("Login", loginPanel, login.Login);
        global::Build.Btn("LoginGuest", loginPanel, login.LoginGuest);

        loadingController.onFinishAction.AddListener(() =>
        {
            splash.SetActive(false);
            loginPanel.SetActive(true);
        });
    }
}
