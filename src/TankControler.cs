/*
 * Tank control for the owner. Z/S drive the hull and Q/D turn it; mouse X turns the turret base,
 * mouse Y tilts the camera pivot within limits, and the gun pivot aims at whatever the main
 * camera's ray hits. Child transforms and the camera are looked up only for the owned view, and
 * Update's input code runs only for it. Skins go out through buffered RPCs that each client runs
 * on the tank found by view ID; a second RPC enables TankSync.
 */
using UnityEngine;

public class TankControler : MonoBehaviour
{
    private Transform _baseCanon;
    private Transform _pivotCanon;

    private Transform _mainCamera;

    private Transform _targetCamera;
    private Transform _lookCamera;
    private Transform _pivotCamera;

    private Rigidbody rb;

    private PhotonView _view;

    [Header("Config")]
    [Space(5)]
    public bool isOnline;

    [Header("Nom du tank")]
    [Space(5)]
    public string tankName = "n/a";

    public float life = 100;
    public float speed = 5;
    public float speedRotate = 5;

    [Space(5)]
    [Range(0,180)]
    public float maxPivotCanonRotation = 10;

    [Range(0,-180)]
    public float minPivotCanonRotation = -10;

    [Header("Material Config")]
    [Space(5)]
    public MeshRenderer[] meshRendererForModifyMaterial;

    [Space(10)]
    public string materialName;

    [Space(10)]
    public Material[] newMaterial;

    [Space(10)]
    public Sprite[] SpriteSkinMiniature;

    private void Awake()
    {
        _view = GetComponent<PhotonView>();
        rb = GetComponent<Rigidbody>();

        if (_view.isMine){
            _baseCanon = transform.FindChild("BaseCanon");
            _pivotCanon = _baseCanon.transform.FindChild("PivotCanon");
            _pivotCamera = _baseCanon.transform.FindChild("PivotCamera");
            _targetCamera = _pivotCamera.transform.FindChild("TargetCamera");
            _lookCamera =  _pivotCamera.transform.FindChild("LookCamera");
            _mainCamera = GameObject.Find("Main Camera").transform;
        }

    }

    void Start()
    {
        if (isOnline && _view.isMine) {
            // The direction is taken from the camera's old position to LookCamera before the move.
            // The camera is then placed at TargetCamera and parented to the pivot, so it follows
            // the turret and the tilt.
            Vector3 dirCamera = _lookCamera.position - _mainCamera.position;

            _mainCamera.position = _targetCamera.position;

            _mainCamera.rotation = Quaternion.LookRotation(dirCamera);

            _mainCamera.transform.SetParent(_pivotCamera.transform);
            
        }
    }
    
  
    void Update()
    {
        if (_view.isMine) {

            if (Input.GetKey(KeyCode.Z)) {
                rb.velocity = transform.forward * speed;
            }
            else if (Input.GetKey(KeyCode.S)) {
                rb.velocity = transform.forward * -speed;
            }

            if (Input.GetKey(KeyCode.D))
            {
                transform.Rotate(new Vector3(0, 1 * Time.deltaTime * speedRotate, 0));
                // The base turns opposite to the hull by the same amount, so steering leaves the
                // turret's world heading unchanged.
                _baseCanon.Rotate(new Vector3(0, -1 * Time.deltaTime * speedRotate, 0));

            }
            else if (Input.GetKey(KeyCode.Q))
            {
                transform.Rotate(new Vector3(0, -1 * Time.deltaTime * speedRotate, 0));
                _baseCanon.Rotate(new Vector3(0, 1 * Time.deltaTime * speedRotate, 0));
            }


            _baseCanon.Rotate(new Vector3(0, Input.GetAxis("Mouse X") * Time.deltaTime * 50f, 0));

            _pivotCamera.Rotate(new Vector3(0,0,Input.GetAxis("Mouse Y") * Time.deltaTime * 50f));

            // Euler z is reported in 0–360, so upward tilt sits just above 0 and downward tilt
            // just below 360. With max 10 and min -10, a z of 25 is clamped to 10 and a z of 340
            // to 350.
            if (_pivotCamera.rotation.eulerAngles.z > maxPivotCanonRotation){
                if (_pivotCamera.rotation.eulerAngles.z < 180)
                    _pivotCamera.rotation = Quaternion.Euler(_pivotCamera.rotation.eulerAngles.x, _pivotCamera.rotation.eulerAngles.y, maxPivotCanonRotation);
            }

             if (_pivotCamera.rotation.eulerAngles.z < (360 + minPivotCanonRotation)){
                 if (_pivotCamera.rotation.eulerAngles.z > 180)
                    _pivotCamera.rotation = Quaternion.Euler(_pivotCamera.rotation.eulerAngles.x, _pivotCamera.rotation.eulerAngles.y, (360 + minPivotCanonRotation));
            }

             RaycastHit hit; 
            
            if(Physics.Raycast(_mainCamera.position, _mainCamera.forward, out hit, 300f)) {
                 Vector3 relativePos = hit.point - _pivotCanon.position;

                // Each frame the gun pivot turns 15*deltaTime of the way toward the hit point. If
                // the ray hits nothing within 300 units, it keeps its last aim.
                _pivotCanon.rotation = Quaternion.Lerp(_pivotCanon.rotation, Quaternion.LookRotation(relativePos), 15 * Time.deltaTime);
            }


        }
    }

    public void materialSync(int index){
        _view.RPC("syncMaterial", PhotonTargets.AllBuffered, _view.viewID, index);
    }

    public void activeSync(){
        _view.RPC("activeSyncScript", PhotonTargets.AllBuffered, _view.viewID);
    }

    [PunRPC]
    private void activeSyncScript (int viewID){
        GameObject _myTank = PhotonView.Find(viewID).gameObject;
         _myTank.GetComponent<TankSync>().enabled = true;
    }

    [PunRPC]
    private void syncMaterial (int viewID, int indexOfCurrentMaterial){
        GameObject _myTank = PhotonView.Find(viewID).gameObject;
        _myTank.GetComponent<TankControler>().changeMaterial(indexOfCurrentMaterial);
    }

    public void changeMaterial(int indexOfSkin){
        // In each renderer, the last slot named materialName plus the " (Instance)" suffix is
        // swapped for the chosen skin. Renderers without such a slot are left unchanged.
        foreach (MeshRenderer meshRenderer in meshRendererForModifyMaterial){

            Material[] matArray = meshRenderer.materials;

            int i = 0;
            int indexOfMaterialToReplace = -1;

            foreach(Material matColor in matArray) {
                
            
                if (matColor.name == (materialName + " (Instance)")){
                    indexOfMaterialToReplace = i;
                }
                i++;
            }   

            if (indexOfMaterialToReplace != -1) {
                matArray[indexOfMaterialToReplace] = newMaterial[indexOfSkin];
                // materials returns a copy, so the edited array must be assigned back.
                meshRenderer.materials = matArray;
            }
        }

        // materialName becomes the new skin's name, so the next call finds the material just
        // applied.
        materialName = newMaterial[indexOfSkin].name;
    }


}
