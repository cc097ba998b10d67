/*
 * Lobby and room screen for the Photon connection. Start shows the lobby panel, finds the status
 * texts and PlayerData by name, and connects. Once the lobby is joined, each frame shows the first
 * listed room and enables the join button only when a room exists. Joining a room swaps to the
 * room panel, and the status and master-client lines refresh every frame.
 */
using System.Net.Sockets;

using UnityEngine;
using UnityEngine.UI;

public class GuiController : MonoBehaviour
{
    private Text statutServerText, masterStatut;

    [SerializeField]
    private GameObject btCreat;

    [SerializeField]
    private GameObject roomName;

    [SerializeField]
    private GameObject btRejoindre;

    [SerializeField]
    private GameObject PanelLobby, PanelRoom;

    private bool isInTheLobby;

    private GameObject playerData;



    void Start()
    {
        PanelLobby.SetActive(true);
        PanelRoom.SetActive(false);
        statutServerText = GameObject.Find("ServerStatuText").GetComponent<Text>();
        masterStatut = GameObject.Find("masterStatut").GetComponent<Text>();
        playerData = GameObject.Find("PlayerData");
        PhotonNetwork.ConnectUsingSettings("alpha");
     
    }

    void Update()
    {

        // isInTheLobby is set by the OnJoinedLobby callback and cleared on joining a room, so
        // room-list polling stops once inside a room.
        if (isInTheLobby) {
            RoomInfo[] listRoom = PhotonNetwork.GetRoomList();
            if (listRoom.Length > 0){
                roomName.GetComponent<Text>().text = listRoom[0].Name;
                btRejoindre.SetActive(true);
            }
            else if (listRoom.Length == 0) {
                roomName.GetComponent<Text>().text = string.Empty;
                btRejoindre.SetActive(false);
            }

        }

        statutServerText.text = "Statut : " + PhotonNetwork.connectionStateDetailed;
        masterStatut.text = "isMasterClient : " + PhotonNetwork.isMasterClient;
        
    }

    void OnJoinedRoom() {
        isInTheLobby = false;
        PanelLobby.SetActive(false);
        PanelRoom.SetActive(true);
    }

    void OnJoinedLobby() {
        isInTheLobby = true;
        btCreat.SetActive(true);
    }

    public void createRoom(){
        PhotonNetwork.CreateRoom("test");
    }   

    public void rejoindreRoom() {
        // Joins whatever name the label shows, which is the first room from the last list poll.
        PhotonNetwork.JoinRoom(roomName.GetComponent<Text>().text);

    }

     public void spawnTank() {
        PanelRoom.SetActive(false);

    }    



}
