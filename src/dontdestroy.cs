using UnityEngine;

public class dontdestroy : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Persists across scene loads. Loading the scene again creates another copy.
        DontDestroyOnLoad(this.gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
