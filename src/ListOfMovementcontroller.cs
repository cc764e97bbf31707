/*
 * Scene-wide holder of one ListOfMovement, reached through static accessors once Start has set the
 * instance.
 */
using UnityEngine;

public class ListOfMovementcontroller : MonoBehaviour
{
    public static ListOfMovementcontroller instance;
    public ListOfMovement movementHandler;


    void Start()
    {
        instance = this;
        movementHandler = new ListOfMovement();
    }

    void Update()
    {

    }
    public static ListOfMovement Getmovement()
    {
        return instance.movementHandler;
    }

    /// <summary>
    /// Returns the temporary record, first giving it a new TargetData if that field was null.
    /// </summary>
    public static ListOfMovement.MovingData GetTemp()
    {
        if (instance.movementHandler.TempmovingDatas.targetDataToMove == null)
        {
            instance.movementHandler.TempmovingDatas.targetDataToMove = new TargetData();
        }
        return instance.movementHandler.TempmovingDatas;
    }

}
