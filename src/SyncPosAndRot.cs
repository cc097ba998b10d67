/*
 * Keeps a networked object's transform in step across clients. The owner writes its position and
 * rotation into the Photon stream; other clients read them into _syncPos and _syncRot and ease
 * toward them on each physics step. Values are read in the same order they were sent.
 */
using UnityEngine;


public class SyncPosAndRot : MonoBehaviour
{

  private Vector3 _syncPos;
  private Quaternion _syncRot;

  private PhotonView _view;


  private void Awake()
  {
    _view = GetComponent<PhotonView>();
  }

  private void Start()
  {
    _syncPos = transform.position;
  }

  private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
  {
    if (stream.isWriting)
    {
      stream.SendNext(transform.position);
      stream.SendNext(transform.rotation);
    }
    else
    {
      _syncPos = (Vector3)stream.ReceiveNext();
      _syncRot = (Quaternion)stream.ReceiveNext();
    }
  }

  private void FixedUpdate()
  {
    if (!_view.isMine)
    {
      transform.position = Vector3.Lerp(transform.position, _syncPos, Time.deltaTime * 15f);
      transform.rotation = Quaternion.Lerp(transform.rotation, _syncRot, Time.deltaTime * 15f);
    }
  }

}
