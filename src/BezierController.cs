/*
 * Animates board pieces one at a time along a curved path. Callers append BezierMovingData to the
 * queue. The Execute coroutine, started in Start and never ending, takes the head entry, places
 * the three control transforms, starts the walker and copies its position onto the piece every
 * frame while easing the rotation. It then invokes the entry's callback and removes the entry.
 * After the queue empties, OnlistEmpty runs once and shows the undo button if a movement record
 * exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BezierSolution;
using UnityEngine;

public class BezierController : MonoBehaviour
{
    public GameObject moverObject;
    [SerializeField] Transform initPoint, MiddlePoint, endPoint;
    [SerializeField] BezierWalkerWithTime bezierWalkerWithTime;

    public List<BezierMovingData> bezierMovingData;
    /// <summary>
    /// Set whenever an entry is processed and cleared after firing, so it fires once each time the
    /// queue drains.
    /// </summary>
    Action OnListEmptyAction = null;
    public static BezierController instance;

    void Start()
    {
        instance = this;
        StartCoroutine(Execute());
    }

    public void OnlistEmpty()
    {
        if (ListOfMovementcontroller.Getmovement().GetLastMovingRecord() != null)
        {
            //show undo button
            GamePlayUiController.GetPlayerUI().SetUndoButton(true);
        }

    }

    void Update()
    {

    }

    IEnumerator Execute()
    {
        while (true)
        {
            if (bezierMovingData.Count > 0)
            {
                OnListEmptyAction = OnlistEmpty;

                BezierMovingData data = bezierMovingData[0];

                initPoint.position = data.initPoint;
                endPoint.position = data.endtPoint;
                MiddlePoint.position = data.midPoint;

                // A frame passes after the points move, and another after start, before the
                // walker's position is copied.
                yield return null;
                bezierWalkerWithTime.start();
                yield return null;

                data.piece.transform.position = bezierWalkerWithTime.gameObject.transform.position;

                while (bezierWalkerWithTime.moving)
                {
                    data.piece.transform.position = bezierWalkerWithTime.gameObject.transform.position;
                    
                    // A factor of 0.5 each frame moves the rotation about halfway to the target,
                    // so it settles within a few frames whatever the curve's duration.
                    data.piece.transform.rotation = Quaternion.Lerp(data.piece.transform.rotation, Quaternion.Euler(data.targetRot), 0.5f);

                    yield return null;
                }

                // Runs before removal, so the entry is still at the head of the queue while the
                // callback executes.
                data.Onfinished?.Invoke();

                yield return null;

                bezierMovingData.Remove(data);
            }
            else if (OnListEmptyAction != null)
            {
                OnListEmptyAction();
                OnListEmptyAction = null;

            }

            yield return null;
        }
    }

    [System.Serializable]
    public class BezierMovingData
    {
        public Vector3 initPoint, endtPoint, midPoint;

        public GameObject piece;

        public Vector3 initRot, targetRot;

        public System.Action Onfinished;


        /// <summary>
        /// The midpoint sits halfway between the ends with its height fixed at 1.2, which gives the
        /// arc. For example, (0,0,0) to (4,0,2) gives (2,1.2,1).
        /// </summary>
        public BezierMovingData(Vector3 _initPoint, Vector3 _endPoint, GameObject _piece, System.Action finished, Vector3 startRot, Vector3 endRot)
        {
            initPoint = _initPoint;
            endtPoint = _endPoint;
            Vector3 temp = Vector3.Lerp(_initPoint, endtPoint, .5f);
            temp.y = 1.2f;
            midPoint = temp;
            piece = _piece;
            Onfinished = finished;
            initRot = startRot;
            targetRot = endRot; 
        }
    }
}
