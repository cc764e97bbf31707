/*
 * Builds scene 2 in code. It creates the 24 rows and four trays on a board seen from above, the
 * player prefabs and AI score tables, and the online turn and dice objects with fixed PhotonView
 * IDs. It also builds both player panels, the win and match-making panels, the bezier mover, the
 * sounds and the HUD. StartLayout and RowX decide where pieces start and where rows sit. Keeper
 * gives every row or tray its 15 stacked places, its lights and the drop point that Board.Drag
 * aims at. Private component fields are filled by name through Inspector.Set.
 */
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using B = Build;

/// <summary>Scene 2: the board seen from above (rows 0-11 along the near edge, 12-23 along the far
/// one), the players' panels, the dice, and the online match's parts.</summary>
public static class MatchScene
{
    /// <summary>The standard start: per row, how many pieces of which player.</summary>
    public static readonly Dictionary<int, (int count, int player)> StartLayout = new Dictionary<int, (int, int)>
    {
        // Each player gets 2+5+3+5 = 15 pieces. Player 1's rows mirror player 0's as 23 minus the
        // row: 23→0, 12→11, 7→16, 5→18.
        [23] = (2, 0), [12] = (5, 0), [7] = (3, 0), [5] = (5, 0),
        [0] = (2, 1), [11] = (5, 1), [16] = (3, 1), [18] = (5, 1)
    };

    /// <summary>
    /// Rows 0-5 sit at x 6 down to 1, and rows 6-11 at x -1 down to -6, leaving x 0 free for the
    /// bar trays. A far row sits opposite row 23 minus itself. For example, row 8 is at -3 and row
    /// 20 uses RowX(3) = 3.
    /// </summary>
    public static float RowX(int row) => row < 12 ? (row < 6 ? 6 - row : -1 - (row - 6)) : RowX(23 - row);

    public static void Build(HostSettings settings)
    {
        // The camera sits 20 units above the board's centre.
        B.Obj("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0, 20, 0);

        var piecePrefab = GameObject.CreatePrefab("Piece");
        piecePrefab.AddComponent<Piece>();
        piecePrefab.AddComponent<BoxCollider>().size = new Vector3(0.9f, 0.2f, 0.5f);
        piecePrefab.AddComponent<MeshRenderer>().sharedMaterial = new Material("piece");

        var rows = B.Obj("RowController").AddComponent<RowController>();
        // One texture per player ID: index 0 for player 0, index 1 for player 1.
        rows.playerTextures = new Texture[] { new Texture("white"), new Texture("black") };
        rows.rowPrefab = GameObject.CreatePrefab("Row");
        // The row prefab carries a full PieceKeeper, with its 15 places, lights and drop point.
        Keeper<PieceKeeper>(rows.rowPrefab, piecePrefab);
        for (int i = 0; i < 24; i++)
        {
            var place = B.Obj("RowPos" + i, rows.gameObject);
            // Near rows sit at z -5.5 and far rows at 5.5. Far rows are turned 180 degrees, so
            // their stacks, which grow along local +z, also grow toward the middle of the board.
            place.transform.position = new Vector3(RowX(i), 0, i < 12 ? -5.5f : 5.5f);
            place.transform.rotation = Quaternion.Euler(0, i < 12 ? 0 : 180, 0);
            rows.RowPos.Add(place);
            // A row with no layout entry gets count 0.
            var start = StartLayout.TryGetValue(i, out var s) ? s : (0, 0);
            rows.rowInitData.Add(new RowInitData { count = start.Item1, PlayerID = start.Item2 });
        }
        // The off trays sit at x 8 at either end, with IDs -2 and -3. The bar trays sit at z -1
        // and 1 by the centre, with IDs -4 and -5. The negative IDs keep them apart from rows
        // 0-23.
        rows.winnerPos = new PieceKeeper[] { Place<WinnerRow>("winnerPos0", rows, piecePrefab, new Vector3(8, 0, -5.5f), 0, -2), Place<WinnerRow>("winnerPos1", rows, piecePrefab, new Vector3(8, 0, 5.5f), 180, -3) };
        rows.FinePos = new[] { Place<PieceKeeper>("FinePos0", rows, piecePrefab, new Vector3(0, 0, -1), 180, -4), Place<PieceKeeper>("FinePos1", rows, piecePrefab, new Vector3(0, 0, 1), 0, -5) };
        // The off trays are built as WinnerRow, so the cast holds. Their spacing and tilt are set
        // after Keeper has placed their 15 positions.
        foreach (WinnerRow tray in rows.winnerPos) { tray.deltaZ = 0.3f; tray.xRotation = 90; }

        var humanPrefab = GameObject.CreatePrefab("HumanPlayer");
        humanPrefab.AddComponent<HumanPlayer>();
        var aiPrefab = GameObject.CreatePrefab("AIController");
        var ai = aiPrefab.AddComponent<AIController>();
        ai.difficultyLevel = -1;
        // Each row of numbers is the score per move category, in the order exit, hit, cover,
        // stack, empty. For example, Hard scores an exiting piece 50 and a move to an empty row 2.
        ai.difficulty = new[] { Table(AIDifficultyEnum.Easy, 10, 8, 9, 7, 5), Table(AIDifficultyEnum.Medium, 30, 25, 20, 10, 5), Table(AIDifficultyEnum.Hard, 50, 40, 35, 15, 2) };

        var moves = B.Obj("MovePieces").AddComponent<MovePieces>();
        moves.offlineAgentPrefab = new[] { humanPrefab, aiPrefab };
        moves.Players = new Player[2];
        // Four dice entries, all starting at -1, which Board.Show leaves out until they are
        // rolled.
        moves.roundData = new RoundDataClass { Dices = Enumerable.Range(0, 4).Select(i => new DiceData { name = "dice" + i, dicenumbers = -1 }).ToArray() };
        moves.maxTime = 60;

        B.Obj("ListOfMovementcontroller").AddComponent<ListOfMovementcontroller>();

        var onlinePrefab = GameObject.CreatePrefab("OnlineHumanPlayer");
        var onlineView = onlinePrefab.AddComponent<PhotonView>();
        onlinePrefab.AddComponent<OnlineHumanPlayer>().pv = onlineView;
        // The online player prefab is registered in PhotonNetwork.Prefabs under its own name.
        PhotonNetwork.Prefabs[onlinePrefab.name] = onlinePrefab;
        var turnObject = B.Obj("OnlineTurnController");
        // The view IDs are fixed, 1 here and 2 for the dice, so they are the same in every build
        // of this scene.
        turnObject.AddComponent<PhotonView>().ViewID = 1;
        var turns = turnObject.AddComponent<OnlineTurnController>();
        turns.onLineAgentPrefab = onlinePrefab;
        // The same match-making panel object is assigned to both fields.
        turns.matchMakingPanelObj = turns.SarchforOpponent = BuildMatchMaking();

        var ui = B.Obj("GamePlayUiController").AddComponent<GamePlayUiController>();
        // Only player 0's panel is built with its play tools shown.
        ui.playerUI = new[] { PlayerUI(0, moves, true), PlayerUI(1, moves, false) };
        ui.winpanel = BuildWinpanel();
        ui.ServerFinishMatch = B.Obj("ServerFinishMatch", null, false);
        B.Tmp("ServerFinishMatchText", ui.ServerFinishMatch, "The server has finished the match.");
        // The back-to-menu button loads scene 1.
        B.Btn("backToMenu", ui.ServerFinishMatch, () => SceneManager.LoadScene(1));

        var diceObject = B.Obj("DiceController");
        var diceView = diceObject.AddComponent<PhotonView>();
        diceView.ViewID = 2;
        diceObject.AddComponent<DiceController>().pv = diceView;
        // Only two physical dice are built, although the round data holds four entries.
        for (int i = 0; i < 2; i++) Dice("dice" + i, diceObject, i);

        var bezier = B.Obj("BezierController").AddComponent<BezierController>();
        var walker = B.Obj("moverObject", bezier.gameObject).AddComponent<BezierSolution.BezierWalkerWithTime>();
        var points = new[] { B.Obj("initPoint", bezier.gameObject).transform, B.Obj("MiddlePoint", bezier.gameObject).transform, B.Obj("endPoint", bezier.gameObject).transform };
        walker.points = points;
        walker.travelTime = 0.4f;
        bezier.moverObject = walker.gameObject;
        // These bezier fields are private, so they are set by name. The walker's own points array
        // holds the same three transforms.
        Inspector.Set(bezier, "initPoint", points[0]);
        Inspector.Set(bezier, "MiddlePoint", points[1]);
        Inspector.Set(bezier, "endPoint", points[2]);
        Inspector.Set(bezier, "bezierWalkerWithTime", walker);

        var sounds = B.Obj("SoundDatabase").AddComponent<SoundDatabase>();
        sounds.diceSounds = new[] { new AudioClip("dice-roll-0"), new AudioClip("dice-roll-1") };
        sounds.diceAudioSources = B.Comp<AudioSource>("diceAudioSources", sounds.gameObject);
        sounds.pieceHitBoard = new[] { new AudioClip("piece-hit-0"), new AudioClip("piece-hit-1") };
        sounds.pieceHitBoardAudioSources = B.Comp<AudioSource>("pieceHitBoardAudioSources", sounds.gameObject);

        B.Obj("TableData").AddComponent<TableData>().rowController = rows;

        var hudObject = B.Obj("HUDMessages");
        var hud = hudObject.AddComponent<HUDMessages>();
        hud.messageRoot = B.Obj("messageRoot", hudObject, false);
        hud.messageText = B.Tmp("messageText", hud.messageRoot);
        hud.disconnectedRoot = B.Obj("disconnectedRoot", hudObject, false);
        hud.disconnectedCountdown = B.Tmp("disconnectedCountdown", hud.disconnectedRoot);
        hud.reconnectButton = B.Btn("reconnectButton", hud.disconnectedRoot, null);
    }

    /// <summary>
    /// Builds one difficulty entry, whose description is the level's enum name. The category order
    /// here is the order its arguments take.
    /// </summary>
    static AIDifficultyClass Table(AIDifficultyEnum level, int exit, int hit, int cover, int stack, int empty) => new AIDifficultyClass
    {
        difficulty = level,
        Description = level.ToString(),
        score = new[]
        {
            new ScoreDictionaryClass { category = MovementCategory.ExitingPiece, score = exit },
            new ScoreDictionaryClass { category = MovementCategory.GotoDiffColor1Piece, score = hit },
            new ScoreDictionaryClass { category = MovementCategory.GotoSameColor1Piece, score = cover },
            new ScoreDictionaryClass { category = MovementCategory.GotoSameColorLotPiece, score = stack },
            new ScoreDictionaryClass { category = MovementCategory.GotoEmptyRow, score = empty },
        }
    };

    /// <summary>A row or tray: 15 piece places (each higher than the last, so the top piece is
    /// nearest the camera), its lights and its drop point.</summary>
    static T Keeper<T>(GameObject go, GameObject piecePrefab) where T : PieceKeeper
    {
        // The component goes on an existing object, which is either the row prefab or a tray made
        // by Place.
        var keeper = go.AddComponent<T>();
        for (int i = 0; i < 15; i++)
        {
            var place = B.Obj("position" + i, go);
            // Each place is 0.05 higher and 0.6 further along than the one before. For example,
            // place 14 sits at local (0, 0.7, 8.4), so the top piece is highest.
            place.transform.localPosition = new Vector3(0, 0.05f * i, 0.6f * i);
            keeper.positions.Add(place);
        }
        // The lights start inactive. Board.Drag reads their active state to report which drops are
        // lit.
        keeper.LightIndicators = B.Obj("LightIndicators", go, false);
        keeper.LightPos = B.Obj("LightPos", go);
        keeper.rowPieceGetter = B.Obj("rowPieceGetter", go);
        // The drop point sits 1 above and 2 along from the keeper's origin, and it is where a drag
        // ends.
        keeper.rowPieceGetter.transform.localPosition = new Vector3(0, 1, 2);
        keeper.PiecePrefab = piecePrefab;
        return keeper;
    }

    /// <summary>
    /// Makes a tray under the row controller at a world position and turn, then gives it a RowId
    /// outside 0-23.
    /// </summary>
    static T Place<T>(string name, RowController rows, GameObject piecePrefab, Vector3 position, float turn, int rowId) where T : PieceKeeper
    {
        var go = B.Obj(name, rows.gameObject);
        go.transform.position = position;
        go.transform.rotation = Quaternion.Euler(0, turn, 0);
        var keeper = Keeper<T>(go, piecePrefab);
        keeper.RowId = rowId;
        return keeper;
    }

    static UIPlayer PlayerUI(int id, MovePieces moves, bool showPlayTools)
    {
        var go = B.Obj("playerUI" + id);
        var ui = go.AddComponent<UIPlayer>();
        ui.showPlayTools = showPlayTools;
        // The roll button and its timer image are private fields on UIPlayer. The roll button
        // calls MovePieces.DropDice.
        Inspector.Set(ui, "RollButon", B.Btn("RollButon", go, moves.DropDice));
        Inspector.Set(ui, "RollButonTimer", B.Img("RollButonTimer", go, "timer"));
        ui.finishTurn = B.Btn("finishTurn", go, ui.OnFinishButton);
        ui.undo = B.Btn("undo", go, ui.OnUndo);
        ui.userName = B.Txt("userName", go);
        ui.userLevel = B.Tmp("userLevel", go);
        ui.Avatar = B.Img("Avatar", go);
        ui.flag = B.Img("flag", go);
        ui.OutLine = B.Img("OutLine", go);
        // The penalty timer text starts hidden.
        ui.PenaltyTimer = B.Tmp("PenaltyTimer", go, "", false);
        var diceObject = B.Obj("uiDice", go);
        ui.uiDice = diceObject.AddComponent<UIDice>();
        // Index 0 holds the face-1 sprite, so a die showing n uses DiceNumbers[n - 1].
        ui.uiDice.DiceNumbers = Enumerable.Range(1, 6).Select(n => new Sprite("dice" + n)).ToArray();
        // Four dice images per panel, matching the four dice entries in the round data.
        ui.uiDice.Dice = Enumerable.Range(0, 4).Select(n => B.Img("Dice" + n, diceObject)).ToArray();
        return ui;
    }

    static void Dice(string name, GameObject parent, int index)
    {
        var go = B.Obj(name, parent);
        var ball = go.AddComponent<Throwball>();
        ball.rb = go.AddComponent<Rigidbody>();
        ball.rb.floor = 0.5f;
        ball.colider = go.AddComponent<BoxCollider>();
        ball.guessUpperSide = go.AddComponent<GuessUpperSide>();
        ball.guessUpperSide.rb = ball.rb;
        // Each die has two start entries, one per side (-1 and 1). dice0 starts at x -3 or 3, and
        // dice1 at x -2 or 4. The x force is opposite in sign to the side, so each throw heads
        // toward the centre.
        ball.diceInitDataClass = new[] { -1, 1 }.Select(side => new DiceInitDataClass
        {
            Initpos = new Vector3(side * 3 + index, 3, 0),
            ForceMin = new Vector3(-side * 100, 50, -60), ForceMax = new Vector3(-side * 200, 150, 60),
            Torquemin = new Vector3(-300, -300, -300), TorqueMax = new Vector3(300, 300, 300)
        }).ToArray();
    }

    /// <summary>
    /// The panel starts inactive. Restart and close are wired to the panel's own methods.
    /// </summary>
    static Winpanel BuildWinpanel()
    {
        var go = B.Obj("Winpanel", null, false);
        var panel = go.AddComponent<Winpanel>();
        panel.WinnerTitle = B.Tmp("WinnerTitle", go);
        panel.User1Name = B.Tmp("User1Name", go);
        panel.User1Image = B.Img("User1Image", go);
        panel.Crown1 = B.Img("Crown1", go, "crown").gameObject;
        panel.User2Name = B.Tmp("User2Name", go);
        panel.User2Image = B.Img("User2Image", go);
        panel.Crown2 = B.Img("Crown2", go, "crown").gameObject;
        panel.RestartButton = B.Btn("RestartButton", go, panel.RestartGame);
        B.Btn("close", go, panel.close);
        return panel;
    }

    /// <summary>
    /// Builds the match-making panel, inactive. Both Cancel and close call CancelSearch, and the AI
    /// button starts hidden with no listener.
    /// </summary>
    static GameObject BuildMatchMaking()
    {
        var go = B.Obj("matchMakingPanel", null, false);
        var panel = go.AddComponent<matchMakingPanel>();
        panel.searchingSprite = B.Img("searchingSprite", go, "searching").gameObject;
        panel.QuestionMark = B.Img("QuestionMark", go, "question").gameObject;
        panel.rotatingSpeed = new Vector3(0, 0, -90);
        panel.user1Name = B.Tmp("user1Name", go);
        panel.user2Name = B.Tmp("user2Name", go);
        panel.User1Image = B.Img("User1Image", go);
        panel.User2Image = B.Img("User2Image", go);
        panel.CurrentUsersCount = B.Tmp("CurrentUsersCount", go);
        panel.search = B.Btn("search", go, panel.SearchAgain);
        panel.Cancel = B.Btn("Cancel", go, panel.CancelSearch);
        panel.BGs = B.Sprites("background", 3).ToList();
        panel.BackGrounds = B.Img("BackGrounds", go);
        panel.AI = B.Btn("AI", go, null, false);
        panel.close = B.Btn("close", go, panel.CancelSearch);
        return go;
    }
}
