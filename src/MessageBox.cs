/*
 * Attaches to a GameObject, but its Start and Update do nothing.
 */
using UnityEngine;
using TMPro;
public class MessageBox : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
