/*
 * Builds the board by creating one row object from rowPrefab under each RowPos anchor. Pieces are
 * placed either from the starting layout in rowInitData or from a board saved in the Photon room
 * properties. A static instance, set in Awake, lets other code call FillBoard and HideAllLights
 * without a reference. On an online client that is not the master, the displayed owner of each
 * piece is swapped between players 0 and 1; a restored board can also be mirrored. RowList holds
 * the rows, FinePos the bars and winnerPos the borne-off places.
 */
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;


[System.Serializable]
public class RowInitData
{
    public int count;
    public int PlayerID;
}

public class BoardData
{
    public List<RowInitData> rowInitData;

    public bool isClockwise ;
    public int winnerRowId ;
    public int fineRowId;
}

public class RowController : MonoBehaviour
{
    public List<GameObject> RowPos;
    public List<PieceKeeper> RowList;
    public List<RowInitData> rowInitData;
    
    public static RowController instance;
    public GameObject rowPrefab;
    public Texture[] playerTextures;
    public PieceKeeper[] winnerPos;
    public PieceKeeper[] FinePos;
    
    
    /// <summary>
    /// Assigned in Awake so the instance exists before any Start method calls FillBoard; a second
    /// RowController would replace it.
    /// </summary>
    private void Awake()
    {
        instance = this;
    }

    void Start()
    {


    }

    public static void FillBoard()
    {
        instance.FillBoardfor();
    }

    public void FillBoardfor()
    {
        Debug.Log("----------------------FillBoardfor");
        // rowInitData must have at least as many entries as RowPos, because index i is used for
        // both.
        for (int i = 0; i < RowPos.Count; i++)
        {
            GameObject go = Instantiate(rowPrefab);
            go.transform.SetParent(RowPos[i].transform);
            go.transform.localPosition = Vector3.zero;
            go.SetActive(true);
            go.transform.rotation =  RowPos[i].transform.rotation; 

            PieceKeeper pieceKeeper = go.GetComponent<PieceKeeper>();
            RowList.Add(pieceKeeper);
            // RowId matches the anchor index, so RowList[i].RowId equals i.
            pieceKeeper.RowId = i;

            int count = rowInitData[i].count;
            
            // The third FillInitPiece argument is the displayed owner. It equals PlayerID offline
            // and on the master client; other online clients get the other player, so PlayerID 0
            // is shown as 1.
            if (!OnlineTurnController.Instance.inOnlineGame) //offline game
            {
                pieceKeeper.FillInitPiece(count, rowInitData[i].PlayerID, rowInitData[i].PlayerID);
            }else
            {
                if (PhotonNetwork.IsMasterClient)
                {
                    pieceKeeper.FillInitPiece(count, rowInitData[i].PlayerID, rowInitData[i].PlayerID);
                }
                else
                {
                    int finalID = (rowInitData[i].PlayerID == 0 ? 1 : 0);
                    pieceKeeper.FillInitPiece(count, rowInitData[i].PlayerID, finalID );
                    
                }
                
            }

        }
    }
    
    /// <summary>
    /// Rebuilds the board from the room's saved boardData, or falls back to the starting layout
    /// when nothing is saved. Passing makeForWhite as false swaps each piece's displayed owner
    /// between 0 and 1.
    /// </summary>
    public void FillPreviousBoard(bool makeForWhite)
    {
        Debug.Log("----------------------FillPreviousBoard");
        // A board already built (the opponent came back to play its turn again) is built anew.
        foreach (PieceKeeper keeper in RowList) DestroyImmediate(keeper.gameObject);
        RowList.Clear();
        foreach (PieceKeeper keeper in FinePos) foreach (GameObject piece in keeper.GetAllChild()) DestroyImmediate(piece);
        foreach (PieceKeeper keeper in winnerPos) foreach (GameObject piece in keeper.GetAllChild()) DestroyImmediate(piece);

        string boardString =
                PhotonHandlerBackgammon.instance.GetRoomCustomProperty(PhotonHandlerBackgammon.RoomKeys.boardData);


        // A null value and an empty string both mean no board has been saved.
        if (boardString == null)
        {
            FillBoardfor();
            return;
        }else if (boardString == "")
        {
            FillBoardfor();
            return;
        }
        
        // get data from server 
        TableData.FillRowData(boardString);
        // The board was stored from the side of the player who finished the last turn: when the
        // turn is now this player's, that was the opponent, and its rows and players are mirrored.
        bool mirrored = PhotonHandlerBackgammon.instance.GetRoomCustomProperty(PhotonHandlerBackgammon.RoomKeys.PlayerTurn) == PhotonNetwork.NickName;
        
        
        // Render Whole Board 
        for (int i = 0; i < RowPos.Count; i++)
        {
            GameObject go = Instantiate(rowPrefab);
            go.transform.SetParent(RowPos[i].transform);
            go.transform.localPosition = Vector3.zero;
            go.SetActive(true);
            go.transform.rotation =  RowPos[i].transform.rotation; 

            PieceKeeper pieceKeeper = go.GetComponent<PieceKeeper>();
            RowList.Add(pieceKeeper);
            pieceKeeper.RowId = i;
        }
        
        for (int i = 0; i < TableData.instance.boardPieceData.rowData.Count; i++)
        {

            for (int j = 0; j < TableData.instance.boardPieceData.rowData[i].pieceData.Count; j++)
            {
                TableData.PieceData pieceData =  TableData.instance.boardPieceData.rowData[i].pieceData[j]; 
                // Mirroring also flips ownership: a stored pid of 0 becomes 1.
                int pid = mirrored ? 1 - pieceData.pid : pieceData.pid;
                int finalID = pid;
                if (makeForWhite == false)
                {
                    // When mirrored and not building for white, the two swaps cancel out, so the
                    // displayed id equals the stored pid.
                    finalID = (pid == 0 ? 1 : 0);
                }
                // After the 24 rows come the bars and the borne-off places, player 0's first.
                PieceKeeper keeper = i < 24 ? RowList[mirrored ? 23 - i : i] : (i < 26 ? FinePos : winnerPos)[mirrored ? 1 - i % 2 : i % 2];
                keeper.CreatePiece(pieceData.ID, pid, finalID );
            }
                
        }
        // Borne-off pieces take their row id from their keeper. Bar pieces get belongRow 24 on
        // FinePos[0] and -1 on FinePos[1].
        foreach (PieceKeeper keeper in winnerPos) keeper.SetAllPieceRowID();
        foreach (GameObject piece in FinePos[0].GetAllChild()) piece.GetComponent<Piece>().belongRow = 24;
        foreach (GameObject piece in FinePos[1].GetAllChild()) piece.GetComponent<Piece>().belongRow = -1;
        
        
        
        
    }

    void Update()
    {
    }

    /// <summary>
    /// Turns off every row's highlight through the static instance; if RowList is empty it does
    /// nothing.
    /// </summary>
    public static void HideAllLights()
    {
        foreach (var keeper in instance.RowList)
        {
            keeper.LightIndicators.SetActive(false);
        }
    }

    /// <summary>
    /// playerId selects the bar keeper and is also passed on to pick the piece, so it must be a
    /// valid FinePos index, 0 or 1 as used above.
    /// </summary>
    public GameObject GetFinePiece(int playerId)
    {
        return FinePos[playerId].GetPlayablePiece(playerId);
    }
}
