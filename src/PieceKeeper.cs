/*
 * Holds one board row or side keeper as an ordered list of slot objects. Each slot is treated as
 * holding a Piece as its first child, and occupancy is read from the transform hierarchy alone.
 * Keepers with RowId of 0 or more register in the static 24-entry Rows array at Start. Static
 * helpers scan that array for row owners, piece counts, and whether a player has only home rows
 * left. A row's owner is the playerID of the piece in slot 0, and new pieces are created in the
 * first empty slot.
 */
using System.Collections.Generic;
using UnityEngine;

public class PieceKeeper : MonoBehaviour
{
    /// <summary>
    /// Cached by GetRowPlayerID: -1 for an empty row, otherwise the slot-0 piece's owner.
    /// </summary>
    [SerializeField] int rowPlayerID =-1;
    public List<GameObject> positions;
    public GameObject LightIndicators;
    public GameObject LightPos;
    public int NextFreePositionId;
    public int RowId;
    public GameObject PiecePrefab;
    public GameObject rowPieceGetter;
    public float deltaZ;
    /// <summary>
    /// Shared by all keepers; FillInitPiece raises it once per piece, giving ids 1, 2, 3… across
    /// the whole board.
    /// </summary>
    public static int CountInName;
   /// <summary>
   /// Filled at Start by RowId. The static helpers loop over all 24 entries, so every row must have
   /// started before they run.
   /// </summary>
   static public PieceKeeper[] Rows = new PieceKeeper[24];

    protected void Start()
    {
        LightIndicators.SetActive(false);
        SetAllPieceRowID();
        // Keepers with a negative RowId are left out of Rows, so the static scans ignore them.
        if (RowId >= 0)
        {
            Rows[RowId] = this;
        }
        

    }


    [ContextMenu("GetRowPlayerID")]
    public int GetRowPlayerID()
    {
        // An empty slot 0 is read as an empty row, because GetNextFreePositionId always fills the
        // lowest empty slot first.
        if(positions[0].transform.childCount == 0)
        {
            return -1;
        }
        rowPlayerID = positions[0].transform.GetChild(0).GetComponent<Piece>().playerID;
        return rowPlayerID;
    }

    public int GetChildCount()
    {
        int count = 0;
        for (int i = 0; i < positions.Count; i++)
        {
            if (positions[i].transform.childCount != 0)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Creates count pieces, each in the lowest free slot, then stamps this RowId on every
    /// occupant's belongRow.
    /// </summary>
    public void FillInitPiece(int count,int playerID,int textureID)
    {
        for (int i = 0; i < count; i++)
        {
            GameObject go=Instantiate(PiecePrefab);
            go.transform.position= GetNextFreePosition();
            go.transform.SetParent(positions[GetNextFreePositionId()].transform );
            go.GetComponent<Piece>().Init(playerID, textureID);
            CountInName++;
            go.GetComponent<Piece>().id = CountInName;
            go.name = "Piece-" +CountInName;
        }
        SetAllPieceRowID();
    }
    
    /// <summary>
    /// Unlike FillInitPiece, this uses the caller's id and changes neither CountInName nor
    /// belongRow.
    /// </summary>
    public void CreatePiece(int id,int playerID, int textureID)
    {
        GameObject go = Instantiate(PiecePrefab);
        go.transform.position = GetNextFreePosition();
        go.transform.SetParent(positions[GetNextFreePositionId()].transform);
        go.GetComponent<Piece>().Init(playerID, textureID);
        go.GetComponent<Piece>().id = id;
        go.name = "Piece-" + id;
    }
    /// <summary>
    /// Returns the piece in slot 0. Callers check the row's owner first, so the row is not empty
    /// here.
    /// </summary>
    public Piece getLastPiece()
    {
        return positions[0].transform.GetChild(0).GetComponent<Piece>();
    }


    /// <summary>
    /// Returns the lowest index with no child. When every slot is taken it returns positions.Count,
    /// one past the last index.
    /// </summary>
    public int GetNextFreePositionId()
    {
        for (int i = 0; i < positions.Count; i++)
        {
            if (positions[i].transform.childCount == 0)
            {
                return i;
            }
        }
        return positions.Count;
    }

    public Vector3 GetNextFreePosition()
    {
        int id = GetNextFreePositionId();
        return positions[id].transform.position;
    }
    public Vector3 GetNextFreeRotation()
    {
        int id = GetNextFreePositionId();
        return positions[id].transform.eulerAngles;
    }

    /// <summary>
    /// Marks every occupant as belonging to this RowId.
    /// </summary>
    public void SetAllPieceRowID()
    {
        for (int i = 0; i < positions.Count; i++)
        {
            if (positions[i].transform.childCount != 0)
            {
                positions[i].transform.GetChild(0).GetComponent<Piece>().belongRow = RowId;
            }
        }
    }

    public void TurnLight(bool state)
    {
        LightIndicators.SetActive(state);
    }

    /// <summary>
    /// Turns off every registered row's light and resets its LightPos scale to 1.
    /// </summary>
    public static void ResetAllPieceLightsAndScale()
    {
        for (int i = 0; i < Rows.Length; i++)
        {
            Rows[i].TurnLight(false);
            Rows[i].LightPos.transform.localScale = Vector3.one;
        }
    }
    public GameObject[] GetAllChild()
    {
        List<GameObject> go = new List<GameObject>();
        for (int i = 0; i < positions.Count; i++)
        {
            if (positions[i].transform.childCount != 0)
            {
                go.Add(positions[i].transform.GetChild(0).gameObject);
            }
        }
        return go.ToArray();
    }


    /// <summary>
    /// Refreshes the cached owner, then returns the highest occupied slot's piece if playerId owns
    /// the row. With slots 0–2 filled, slot 2's piece is returned; otherwise null.
    /// </summary>
    public GameObject GetPlayablePiece(int playerId)
    {
        GetRowPlayerID();
        if (playerId != rowPlayerID)
        {
            return null;
        }

        GameObject[] childs = GetAllChild();
        if (childs.Length != 0)
        {
            return childs[childs.Length - 1];
        }

        return null;
    }

    public static GameObject GetPlayablePieceinRowForOpponent(int rowid)
    {
        // Mirrors the row index: 23 - rowid, so row 5 gives 18. Only values -1..-5 and 24, from
        // rowid 24..28 and -1, choose a keeper, with the two sides swapped. Any other case reads
        // RowList[rowid] itself.
        int originalValue = 23 - rowid;
        GameObject[] childs = null;

        Debug.Log("GetPlayablePieceinRowForOpponent  originalValue= " + originalValue);

        if (originalValue == -2)
        {
            childs = RowController.instance.winnerPos[1].GetAllChild();
        }
        else if (originalValue == -3)
        {
            childs = RowController.instance.winnerPos[0].GetAllChild();
        }
        else if (originalValue == -4)
        {
            childs = RowController.instance.FinePos[1].GetAllChild();
        }
        else if (originalValue == -5)
        {
            childs = RowController.instance.FinePos[0].GetAllChild();
        }
        else if (originalValue == -1)
        {
            childs = RowController.instance.FinePos[0].GetAllChild();
        }
        else if (originalValue == 24)
        {
            childs = RowController.instance.FinePos[1].GetAllChild();
        }
        else
        {
            childs = RowController.instance.RowList[rowid].GetAllChild();
        }

        if (childs.Length != 0)
        {
            return childs[childs.Length - 1];
        }

        return null;
    }

    /// <summary>
    /// Player 0 is ready only when every row it owns has index 5 or less; player 1 only when each
    /// has index 18 or more. Owning row 7 makes player 0 not ready. Keepers outside Rows are not
    /// checked.
    /// </summary>
    public static bool ReadyForExitPiece(int playerId)
    {
        if (playerId == 0)
        {
            for (int i = 0; i < Rows.Length; i++)
            {
                if (Rows[i].GetRowPlayerID() == playerId)
                {
                    if (i > 5)
                        return false;
                }
            }
        }
        else
        {
            for (int i = 0; i < Rows.Length; i++)
            {
                if (Rows[i].GetRowPlayerID() == playerId)
                {
                    if (i < 18)
                        return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Adds the occupied slots of every row owned by playerId; keepers outside Rows are not
    /// counted.
    /// </summary>
    public static int GetCountOfPlayablePieces(int playerId)
    {
        int count = 0;
        for ( int i = 0;i<Rows.Length; i++)
        {
            if (Rows[i].GetRowPlayerID() == playerId)
            {
                count +=  Rows[i].GetChildCount();
                
            }
        }
        return count;
    }
}
