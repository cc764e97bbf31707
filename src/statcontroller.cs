using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;

using UnityEngine.UI;
using TMPro;


/// <summary>
/// Both methods have empty bodies, so this component adds no behaviour.
/// </summary>
public class statcontroller : MonoBehaviour
{

    public void Start()
    {


    }




    // Update is called once per frame
    void Update()
    {

    }


}
