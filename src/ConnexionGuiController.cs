/*
 * Login screen. The connect button runs the BDDReadAndWrite account check as a coroutine and
 * passes its result to whenDataReturn. On success, the returned player ID and the typed pseudo are
 * stored on the PlayerData object and nextScene loads. On failure, the error text is shown.
 */
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class ConnexionGuiController : MonoBehaviour
{
    [SerializeField]
    private GameObject bddManager;

    [SerializeField]
    private InputField pseudoField;

    [SerializeField]
    private InputField psswdField;

    [SerializeField]
    private Text errorText;

    [SerializeField]
    private string nextScene;

    [SerializeField]
    private GameObject playerData;

    private BDDReadAndWrite scriptBDD;


    private void Start() {
        // scriptBDD is only set here, so buttonConnexion works only after Start has run.
        scriptBDD = bddManager.GetComponent<BDDReadAndWrite>();

    }


    private void whenDataReturn(bool canConnect, int idPlayer) {
        if (canConnect) {
            playerData.GetComponent<PlayerData>().IdPlayer = idPlayer;
            playerData.GetComponent<PlayerData>().pseudo = pseudoField.text;
            SceneManager.LoadScene(nextScene);
        }
        else {
            errorText.GetComponent<Text>().enabled = true;
        }
    }

  

    public void buttonConnexion() {
       StartCoroutine(scriptBDD.verifyAccount(pseudoField.text, psswdField.text, (bool returnValue, int idPlayer) => {
            this.whenDataReturn(returnValue, idPlayer);
        }));
       
    }

    



}
