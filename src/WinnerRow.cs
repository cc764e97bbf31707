using UnityEngine;

public class WinnerRow : PieceKeeper
{
    public float xRotation;
    // Start is called before the first frame update
    void Start()
    {
        base.Start();

        // Stacks positions along z, e.g. index 3 sits at 3 * deltaZ, and sets the world x
        // rotation.
        for (int i = 0; i < positions.Count; i++)
        {
            Vector3 pos = positions[i].transform.localPosition;
            pos.z = i * deltaZ;
            positions[i].transform.localPosition = pos;

            positions[i].transform.eulerAngles = new Vector3(xRotation, 0, 0);
        }
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
