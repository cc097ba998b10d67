/*
 * While the left mouse button is held, fires shells from this object's position and rotation, at
 * most once every 0.7 s of fixed time, and only for the locally owned view.
 */
using UnityEngine;

public class FireControler : MonoBehaviour
{

    public GameObject ammoPrefabs;

    private float nextTime;

    private PhotonView _view;

    void Start()
    {
        _view = GetComponent<PhotonView>();
    }

    void Update()
    {

        float _newTime = Time.fixedTime;

        if (Input.GetKey(KeyCode.Mouse0) && _view.isMine && _newTime > nextTime)
        {
            fire(0);
            nextTime = _newTime + 0.7f;
        }
    }

    public void fire(int indexOfColor){
        // The prefab is loaded by name from the AmmoPrefabs resources folder, then coloured
        // through a buffered RPC.
        GameObject _newAmmo = PhotonNetwork.Instantiate("AmmoPrefabs/" + ammoPrefabs.name, transform.position, transform.rotation, 0);
        _newAmmo.GetComponent<BulletControler>().syncColor(indexOfColor);
    }
}
