/*
 * Moves a networked shell straight ahead at a fixed speed, and when it touches anything not tagged
 * canon or myTank it spawns a local explosion and removes itself. Its particle colour is set
 * through a buffered RPC. The spawner calls syncColor, and every client, including later joiners,
 * runs changerColorOfParticle, which finds the shell by view ID and applies one of the
 * colorOfBullet gradients.
 */
using UnityEngine;

public class BulletControler : MonoBehaviour
{
    [SerializeField]
    private GameObject particleChild;

    [SerializeField]
    private GameObject explosionParticlePrefabs;

    [SerializeField]
    private float speed;

    private Rigidbody _rb;

    private PhotonView _view;

    [SerializeField]
    public Gradient[] colorOfBullet;



    [HideInInspector]
    public ParticleSystem _ps;


    private void Awake()
    {
        _view = GetComponent<PhotonView>();
        _rb = GetComponent<Rigidbody>();
        _ps = particleChild.GetComponent<ParticleSystem>();
    }

    void Start()
    {
        
    }

    void FixedUpdate()
    {
        // Velocity is rewritten on every physics step, so collisions or gravity can't slow the
        // shell or turn it aside.
        _rb.velocity = transform.forward * speed;
    }

    private void OnTriggerEnter(Collider col)
    {
        if (col.transform.tag != "canon" && col.transform.tag != "myTank"){
            speed = 0;
            GameObject.Instantiate(explosionParticlePrefabs, transform.position, Quaternion.identity);
            // The owner's network destroy also drops the spawn and its buffered colour from the
            // room, so later joiners don't get the shell back; the others destroy their own copy.
            if (_view.isMine)
                PhotonNetwork.Destroy(transform.gameObject);
            else
                Destroy(transform.gameObject);
        }
        else if (col.transform.tag == "myTank"){
            Debug.Log(col.GetComponent<PhotonView>().viewID);
        }
    
            

    }

    public void syncColor(int indexOfColor) {
         _view.RPC("changerColorOfParticle", PhotonTargets.AllBuffered, _view.viewID, indexOfColor);
    }

    [PunRPC]
    private void changerColorOfParticle(int viewID, int index) {
        GameObject particle = PhotonView.Find(viewID).gameObject;


        // The index must fall inside colorOfBullet. The gradient is set through the
        // colorOverLifetime module struct, which writes straight to the particle system.
        var col = particle.GetComponent<BulletControler>()._ps.colorOverLifetime;

        col.color = particle.GetComponent<BulletControler>().colorOfBullet[index];


    }
    
}
