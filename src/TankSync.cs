using UnityEngine;

public class TankSync : MonoBehaviour
{
    private PhotonView _view;

    private Vector3 _syncPos;
    private Quaternion _syncRot;
    private Quaternion _syncRotBase;
    private Quaternion _syncRotPivot;

    private Transform _myTransform;
    private Transform _baseCanonTransform;
    private Transform _pivotCanonTransform;
    

    void Awake()
    {
        _view = GetComponent<PhotonView>();
        _myTransform = transform;
        _baseCanonTransform = _myTransform.FindChild("BaseCanon");
        _pivotCanonTransform = _baseCanonTransform.FindChild("PivotCanon");
        // A remote copy holds its spawn position until the first update arrives.
        _syncPos = _myTransform.position;

    }

   void Update()
    {
        //ours players spawned use this
        if (!_view.isMine)
        {
            // Only remote copies are driven here; the owner moves from input.
            _myTransform.position = Vector3.Lerp(_myTransform.position, _syncPos, Time.deltaTime * 15f);
            _myTransform.rotation = Quaternion.Lerp(_myTransform.rotation, _syncRot, Time.deltaTime * 15f);
            _baseCanonTransform.rotation = Quaternion.Lerp(_baseCanonTransform.rotation, _syncRotBase, Time.deltaTime * 15f);
            _pivotCanonTransform.rotation = Quaternion.Lerp(_pivotCanonTransform.rotation, _syncRotPivot, Time.deltaTime * 15f);

        }
    }
    private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        //for write console pick up all values in this console send it to network
        if (stream.isWriting)
        {
            // this is our player
            stream.SendNext(_myTransform.position);
            // Order must match the reads below: position, hull, turret base, then barrel.
            stream.SendNext(_myTransform.rotation);
            stream.SendNext(_baseCanonTransform.rotation);
            stream.SendNext(_pivotCanonTransform.rotation);
        }
        //reception de la position via le réseau
        else
        {
            // this is our network player (clone)
            _syncPos = (Vector3)stream.ReceiveNext();
            _syncRot = (Quaternion)stream.ReceiveNext();
            _syncRotBase = (Quaternion)stream.ReceiveNext();
            _syncRotPivot = (Quaternion)stream.ReceiveNext();

        }
    }

}
