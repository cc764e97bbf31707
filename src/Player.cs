/*
 * Abstract base for a match participant with an ID, a playing flag and a UI; subclasses supply the
 * turn coroutine, the reaction when all dice are used, and Photon view serialization.
 */
using Photon.Pun;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class Player : MonoBehaviourPunCallbacks, IPunObservable
{
    public int ID;
    public bool playing;
    public UIPlayer UI;

    public string UserNameUI;
    protected Player() { }

    public abstract IEnumerator TurnControl();

    public abstract void _OnAllDicesUsed();
    public abstract void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);

}
