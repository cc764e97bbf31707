/*
 * A component with a single GameObject reference, g1, and empty Start and Update methods.
 */
using UnityEngine;

public class RowCollider : MonoBehaviour
{
    public GameObject g1;
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
