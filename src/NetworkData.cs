/*
 * Holds a tank prefab name and material index. spawnTank network-instantiates that tank from the
 * Tank resources folder at the origin and enables its TankControler.
 */
using System.Net.Sockets;

using UnityEngine;
using UnityEngine.UI;

public class NetworkData : MonoBehaviour
{


    private PhotonView view;

    [SerializeField]
    private int playerReady;


    public string nameOftank;

    public int indexOfMaterial;

    void Start()
    {   
        view = GetComponent<PhotonView>();
    }

    void Update()
    {
        
    }

    public void testRPC() {
        
    }

    public void spawnTank(){
        GameObject _newTank = PhotonNetwork.Instantiate("Tank/" + nameOftank, new Vector3(0,0,0), Quaternion.identity, 0);
        _newTank.GetComponent<TankControler>().enabled = true;
    }





}
