/*
 * Shows a rotating preview of the selectable tanks and fills the selector GUI with one button per
 * tank miniature and one per skin sprite of the current tank. Clicking a tank replaces the
 * preview, keeps its rotation, rebuilds the skin list and records the index in TankChoice.
 * Clicking a skin recolours the preview and records that index too.
 */
using UnityEngine;

public class TankSelector : MonoBehaviour
{
    [SerializeField]
    public GameObject[] tankPrefabs;

    [SerializeField]
    private Sprite[] TankMiniature;

    [SerializeField]
    private float speedRotate;

    private GameObject instanceOfTank;

    private NetworkData networkData;

    private int currentMaterial;

    private int currentTank;

    private bool isInstantiate;

    private TankChoice scriptChoice;

    void Awake() {
        scriptChoice = GameObject.Find("TankChoice").GetComponent<TankChoice>();
    }

    void Start()
    {
        instanceOfTank = GameObject.Instantiate(tankPrefabs[0], transform.position, Quaternion.identity);
        instanceOfTank.GetComponent<TankControler>().changeMaterial(0);
        isInstantiate = true;

        setTankOnGui();
        setSkinOnGui();
    }

    private void setSkinOnGui() {
        // Height is 70 per skin plus 20, matching the buttons the GUI places every 70 units from
        // -20; three skins give 230.
        float size = (60 * instanceOfTank.GetComponent<TankControler>().SpriteSkinMiniature.Length) + (10 * instanceOfTank.GetComponent<TankControler>().SpriteSkinMiniature.Length) + 20;
        GUITankSelectorController _gui = GameObject.Find("GUI").GetComponent<GUITankSelectorController>();
        _gui.setSizeForViewPanel(size);

        foreach(Sprite sprite in instanceOfTank.GetComponent<TankControler>().SpriteSkinMiniature){
            _gui.addSkinView(sprite);
        }
    }

    private void setTankOnGui() {
        // Same layout at 110 per tank: four tanks give 460.
        float size = (100 * TankMiniature.Length) + (10 * TankMiniature.Length) + 20;
        GUITankSelectorController _gui = GameObject.Find("GUI").GetComponent<GUITankSelectorController>();
        _gui.setSizeForViewPanelTank(size);

        foreach(Sprite sprite in TankMiniature){
            _gui.addTankView(sprite);
        }
    }

    public void changeColorOfTank(int index){
        instanceOfTank.GetComponent<TankControler>().changeMaterial(index);
        scriptChoice.indexOfColor = index;
    }


    public void changeTank(int index){
            Quaternion lastRotationTank = instanceOfTank.transform.rotation;

            GUITankSelectorController _gui = GameObject.Find("GUI").GetComponent<GUITankSelectorController>();
            _gui.destroySkinMiniature();
            // These counters are reset here because destroySkinMiniature only removes the buttons.
            // Without the reset, new skin buttons would pass shifted indices and be placed below
            // the old ones.
            _gui._indexOfSkin = 0;
            _gui._lastPositionForSkinView = -20;
            Destroy(instanceOfTank);
            isInstantiate = false;
            instanceOfTank = GameObject.Instantiate(tankPrefabs[index], transform.position, lastRotationTank);
            instanceOfTank.GetComponent<TankControler>().changeMaterial(0);
            isInstantiate  = true;
            scriptChoice.indexOfTank = index;
            setSkinOnGui();

        }

    void Update() {
        // isInstantiate gates the spin, so Update does nothing while no preview exists.
        if (isInstantiate) {
            instanceOfTank.transform.Rotate(0, speedRotate * Time.deltaTime, 0);
        }
    
    }

    public void destroyTank() {
        isInstantiate = false;
        Destroy(instanceOfTank);
    }

}
