/*
 * Connects on start and gets the player into the room named nameOfMap. It joins from the lobby,
 * creates the room if the join fails, and joins again if the create fails. Once in the room, it
 * spawns the tank chosen in TankChoice and hides the waiting panel.
 */
using System.Net.Sockets;

using UnityEngine;
using UnityEngine.UI;

public class NetworkController : MonoBehaviour
{
    [SerializeField]
    private GameObject panelWait;

    [SerializeField]
    private string nameOfMap = "map1";


    private string _gameVersion = "alpha";



    void Start()
    {
        
        PhotonNetwork.ConnectUsingSettings(_gameVersion);
        panelWait.SetActive(true);
    }

   

    void OnJoinedLobby() {
        PhotonNetwork.JoinRoom(nameOfMap);
   
    }

    void OnPhotonJoinRoomFailed() {
        PhotonNetwork.CreateRoom(nameOfMap);
       
    }

    void OnPhotonCreateRoomFail() {
        PhotonNetwork.JoinRoom(nameOfMap);
       
    }

    void OnJoinedRoom() {
        TankChoice _scriptChoice = GameObject.Find("TankChoice").GetComponent<TankChoice>();

       GameObject _newTank = PhotonNetwork.Instantiate("Tank/" + _scriptChoice.tankPrefabs[_scriptChoice.indexOfTank].name, Vector3.zero, Quaternion.identity, 0);
       // isOnline is set before the tank's Start runs, so Start attaches the main camera. Buffered
       // RPCs then apply the skin and enable TankSync on every client.
       _newTank.GetComponent<TankControler>().isOnline = true;

       _newTank.GetComponent<TankControler>().materialSync(_scriptChoice.indexOfColor);
       _newTank.GetComponent<TankControler>().activeSync();
       panelWait.SetActive(false);
       
    }


    void Update()
    {
        
    }



}
