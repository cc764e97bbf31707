/*
 * Keeps the moves made in a turn as a list of records. One temporary record is filled while a
 * piece is dragged; SaveTempRecord appends it and starts a new empty one.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ListOfMovement
{
    [System.Serializable]
    public class MovingData
    {
        public TargetData targetDataToMove = new TargetData();
        public Vector3 initRot;
        public Vector3 targetRot;
        public int initRowID;
        public MovingData nextMovement;
        public bool hasNextMovement;


    }
    [SerializeField]
    List<MovingData> movingDatas;
    public MovingData TempmovingDatas = new MovingData(); 
    public int LastID;

    public ListOfMovement()
    {
        movingDatas = new List<MovingData>();
    }

    /// <summary>
    /// Returns null on an empty list; otherwise it sets LastID to the last index and returns that
    /// record.
    /// </summary>
    public MovingData GetLastMovingRecord()
    {
        if (movingDatas.Count == 0)
            return null;
        LastID = movingDatas.Count - 1;
        return movingDatas[LastID];
    }
    public void RemoveLastRecord()
    {
        movingDatas.Remove(GetLastMovingRecord());
    }
    public void ClearTempData()
    {
        TempmovingDatas = new MovingData();
    }
    public void SaveTempRecord()
    {
        movingDatas.Add(TempmovingDatas);
        ClearTempData();
    }
    public void ClearList()
    {
        movingDatas.Clear();
    }
}
