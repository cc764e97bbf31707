using UnityEngine;

/// <summary>
/// Reads a die: the face that points up once its rigidbody rests, 0 while it still moves.
/// Faces along the die's own axes: +y 1, +x 2, +z 3, -z 4, -x 5, -y 6 (opposite faces add up to 7).
/// </summary>
public class GuessUpperSide : MonoBehaviour
{
    public Rigidbody rb;

    static readonly Vector3[] faceDirections =
    {
        Vector3.up, Vector3.right, Vector3.forward, -Vector3.forward, -Vector3.right, -Vector3.up
    };

    public int UpperSideNum
    {
        get
        {
            if (!rb.IsSleeping())
            {
                return 0;
            }
            int best = 0;
            for (int i = 1; i < faceDirections.Length; i++)
            {
                if ((transform.rotation * faceDirections[i]).y > (transform.rotation * faceDirections[best]).y)
                {
                    best = i;
                }
            }
            return best + 1;
        }
    }
}
