using UnityEngine;

/// <summary>
/// instance is set in Start, so calls made before this Start has run find it null.
/// </summary>
public class SoundDatabase : MonoBehaviour
{
    public static SoundDatabase instance;
    public AudioClip[] diceSounds;
    public AudioSource diceAudioSources;

    public AudioClip[] pieceHitBoard;
    public AudioSource pieceHitBoardAudioSources;

    // Start is called before the first frame update
    void Start()
    {
        instance = this;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void PieceHitBoard()
    {
        // The int Random.Range excludes its max, so any clip can be picked. An empty array throws.
        pieceHitBoardAudioSources.PlayOneShot(pieceHitBoard[Random.Range(0, pieceHitBoard.Length)]);
    }
    public void DiceHitBoard()
    {
        diceAudioSources.PlayOneShot(diceSounds[Random.Range(0, diceSounds.Length)]);
    }
}
