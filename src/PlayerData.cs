using UnityEngine;

public class PlayerData : MonoBehaviour
{
    public int IdPlayer;

    public string pseudo;

    void Start() {
        // Survives the scene change, as TankChoice does, so later scenes know who signed in.
        DontDestroyOnLoad(this);
    }
}
