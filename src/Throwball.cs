/*
 * Throws one physics die. On start it registers itself in the first free of two DiceController
 * slots and throws at once when offline, or online when it is the local player's turn. ToastDice
 * moves the die to the current player's start position and applies a random rotation, torque and
 * force drawn between that player's configured bounds. Update marks the throw finished once
 * GuessUpperSide reports a nonzero face, and the collision list lets DiceValidation check that the
 * die rests only on the board.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DiceInitDataClass
{
    public Vector3 ForceMin;
    public Vector3 ForceMax;
    public Vector3 Torquemin;
    public Vector3 TorqueMax;
    public Vector3  Initpos;
}
public class Throwball : MonoBehaviour
{
    public Rigidbody rb;
    public BoxCollider colider;
    public DiceInitDataClass[] diceInitDataClass;
    public GuessUpperSide guessUpperSide;
    public Photon.Pun.PhotonView pv;
    public enum DiceStateEnum
    {
        BeforeThrow,
        waitForSteady,
        finished
    }

    public DiceStateEnum state;
    void Start()
    {


        // Whichever die starts first takes slot 0; each later one takes slot 1.
        if (DiceController.instance.Dices[0] == null)
        {
            DiceController.instance.Dices[0] =this;
        }
        else
        {
            DiceController.instance.Dices[1] = this;
        }


        state = DiceStateEnum.BeforeThrow;

        if (OnlineTurnController.Instance.inOnlineGame)
        {
            if (OnlineTurnController.IsMyturn())
            {
                ToastDice();

            }
        }
        else
        {
            ToastDice();
        }

        

    }

    // Update is called once per frame
    void Update()
    {
        if (state == DiceStateEnum.waitForSteady && guessUpperSide.UpperSideNum != 0)
        {
            state = DiceStateEnum.finished;
        }
    }

    public void ToastDice()
    {

        ResetPos();
        state = DiceStateEnum.waitForSteady;
        rb.isKinematic = false ;
        rb.useGravity = true;

        // The starting rotation reuses the torque bounds scaled by 70, so a torque component of 2
        // gives a 140 degree angle.
        gameObject.transform.rotation = Quaternion.Euler(RandomVector3(diceInitDataClass[GetCurrentPlayer()].Torquemin, diceInitDataClass[GetCurrentPlayer()].TorqueMax) * 70);

        Vector3 torqueVector = RandomVector3(diceInitDataClass[GetCurrentPlayer()].Torquemin,diceInitDataClass[GetCurrentPlayer()].TorqueMax);
        rb.AddTorque(torqueVector);

        Vector3 forceVector = RandomVector3(diceInitDataClass[GetCurrentPlayer()].ForceMin, diceInitDataClass[GetCurrentPlayer()].ForceMax);
        rb.AddForce(forceVector);
    }

    int GetCurrentPlayer()
    {
        // Before any player is chosen the id is -1, so player 0's settings are used; otherwise the
        // id indexes diceInitDataClass directly.
        if(MovePieces.instance.roundData.currentPlayerID == -1)
        {
            return 0;
        }
        return MovePieces.instance.roundData.currentPlayerID;
    }

    public bool DiceValidation()
    {

        foreach (var item in currentCollisions)
        {
            // Any contact whose name lacks "board_basic" fails the check; with no contacts at all,
            // the check passes.
            if (!item.name.Contains("board_basic"))
            {
                return false;
            }
        }

        return true;
    }

    public List<GameObject> currentCollisions = new List<GameObject>();

    private void OnCollisionEnter(Collision col)
    {
        currentCollisions.Add(col.gameObject);

    }
    private void OnCollisionExit(Collision col)
    {
        currentCollisions.Remove(col.gameObject);
    }

    public Vector3 RandomVector3(Vector3 min, Vector3 max)
    {
        Vector3 vector;
        vector.x = Random.Range(min.x, max.x);
        vector.y = Random.Range(min.y, max.y);
        vector.z = Random.Range(min.z, max.z);
        return vector;
    }

    public void ResetPos() {

        gameObject.transform.position = diceInitDataClass[GetCurrentPlayer()].Initpos;

        state = DiceStateEnum.BeforeThrow;
    }

}
