/*
 * Keeps the chosen tank and skin indices across scene loads, and copies the prefab list from
 * SpawnTankController's TankSelector on waking.
 */
using UnityEngine;

public class TankChoice : MonoBehaviour
{
    public GameObject[] tankPrefabs;

    public int indexOfTank;
    public int indexOfColor;
    
    void Awake() {
        tankPrefabs = GameObject.Find("SpawnTankController").GetComponent<TankSelector>().tankPrefabs;

    }

    void Start() {
        DontDestroyOnLoad(this);
    }

    void Update()
    {
        
    } 
}
