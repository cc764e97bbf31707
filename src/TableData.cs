using System.Collections.Generic;
using UnityEngine;

public class TableData : MonoBehaviour
{
    [System.Serializable]
    public class PieceData
    {
        public int pid;
        public int ID;
    }
    
    [System.Serializable]
    public class RowData
    {
        public List<PieceData> pieceData;
    }

    [System.Serializable]
    public class BoardPieceData
    {
        public List<RowData> rowData;
    }

    public BoardPieceData boardPieceData;
    public RowController rowController;

    public static TableData instance;

    // Start is called before the first frame update
    void Start()
    {
        instance = this;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    // send string
    public static string FillBoardPieceData()
    {
        // Rebuilds the snapshot on every call: one RowData per RowList entry in order, then the
        // two bars (FinePos) and the two borne-off places (winnerPos), each listing player id and
        // piece id in child order.
        instance.boardPieceData = new BoardPieceData();
        instance.boardPieceData.rowData = new List<RowData>();
        List<PieceKeeper> keepers = new List<PieceKeeper>(instance.rowController.RowList);
        keepers.AddRange(instance.rowController.FinePos);
        keepers.AddRange(instance.rowController.winnerPos);

        for (int i = 0; i < keepers.Count; i++) {
            RowData rowData = new RowData();
            instance.boardPieceData.rowData.Add(rowData);

            rowData.pieceData = new List<PieceData>();
            foreach (GameObject item in keepers[i].GetAllChild())
            {
                PieceData pieceData = new PieceData();
                // Every row child must carry a Piece component.
                pieceData.pid = item.GetComponent<Piece>().playerID;
                pieceData.ID = item.GetComponent<Piece>().id;
                rowData.pieceData.Add(pieceData);   
            }
        }

        return Newtonsoft.Json.JsonConvert.SerializeObject(instance.boardPieceData);

    }

    // receive string
    public static void FillRowData(string str) {

        // Only replaces boardPieceData. No pieces are moved here.
        instance.boardPieceData = Newtonsoft.Json.JsonConvert.DeserializeObject<BoardPieceData>(str);


    }

}
