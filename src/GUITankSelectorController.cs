/*
 * Drives the tank selector's two scrolling lists, tanks and skins. Each list is an inner content
 * panel (Second) inside a viewport panel (First), with its own scrollbar. TankSelector sizes each
 * content panel, then adds one button per sprite; each button is stacked below the previous one
 * and calls back into TankSelector with its own index. The scrollbar handle size is the
 * viewport-to-content height ratio, and moving the scrollbar shifts the content panel. When the
 * tank changes, TankSelector clears the skin buttons and resets the skin counters from outside.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GUITankSelectorController : MonoBehaviour
{

    [SerializeField]
    private GameObject SkinPanelFirst;

    [SerializeField]
    private GameObject SkinPanelSecond;

    [SerializeField]
    private GameObject SkinScrollbar;

    [SerializeField]
    private GameObject prefabsSkinViewImage;


    [SerializeField]
    private GameObject TankPanelFirst;

    [SerializeField]
    private GameObject TankPanelSecond;

    [SerializeField]
    private GameObject TankScrollbar;

    [SerializeField]
    private GameObject prefabsTankViewImage;

    [SerializeField]
    private TankSelector scriptTankSelector;

    [HideInInspector]
    public int _indexOfSkin = 0;

    private int _indexOfTank = 0;

    [HideInInspector]
    public float _lastPositionForSkinView = -20;

    private float _lastPositionForTankView = -20;

    void Start()
    {
        setScrollBar();
    }

    public void setScrollBar(){
        // Handle size is the visible fraction: a 300-high viewport over 440-high content gives
        // 300/440*100 = 68.2, times 0.01 = 0.682.
        TankScrollbar.GetComponent<Scrollbar>().size = 0.01f * getPercentOfTankView();
        SkinScrollbar.GetComponent<Scrollbar>().size = 0.01f * getPercentOfSkinView();
    }

    public void setSizeForViewPanel(float size){
        SkinPanelSecond.GetComponent<RectTransform>().sizeDelta = new Vector2(SkinPanelSecond.GetComponent<RectTransform>().sizeDelta.x, size);
        setScrollBar();
    
    }

    public void setSizeForViewPanelTank(float size){
        TankPanelSecond.GetComponent<RectTransform>().sizeDelta = new Vector2(TankPanelSecond.GetComponent<RectTransform>().sizeDelta.x, size);
        setScrollBar();
    }


//gere l'affiche des skins d'un tank
    public void addSkinView(Sprite nameOfSprite){
        GameObject _newImage = GameObject.Instantiate(prefabsSkinViewImage, SkinPanelSecond.transform);
        _newImage.GetComponent<RectTransform>().localPosition = new Vector3(0,_lastPositionForSkinView,0);
        _newImage.GetComponent<RectTransform>().localScale = new Vector3(1,1,1);

        _newImage.GetComponent<Image>().overrideSprite = nameOfSprite;

        // Copying the index into a local makes each lambda capture the value at that moment rather
        // than the field, which keeps growing.
        int tmp = _indexOfSkin;
        _newImage.GetComponent<Button>().onClick.AddListener(()=> scriptTankSelector.changeColorOfTank(tmp));

        _indexOfSkin++;
        // Skin buttons sit 70 units apart starting at -20, matching the 60+10 per skin height
        // TankSelector uses to size the panel.
        _lastPositionForSkinView -= 70;
    }

//gere l'affiche des tanks
    public void addTankView(Sprite nameOfSprite){
        GameObject _newImage = GameObject.Instantiate(prefabsTankViewImage, TankPanelSecond.transform);
        _newImage.GetComponent<RectTransform>().localPosition = new Vector3(0,_lastPositionForTankView,0);
        _newImage.GetComponent<RectTransform>().localScale = new Vector3(1,1,1);

        _newImage.GetComponent<Image>().overrideSprite = nameOfSprite;

        int tmp = _indexOfTank;
        _newImage.GetComponent<Button>().onClick.AddListener(()=> scriptTankSelector.changeTank(tmp));

        _indexOfTank++;
        // Tank buttons step by 110, matching TankSelector's 100+10 per tank height.
        _lastPositionForTankView -= 110;
    }

    public void destroySkinMiniature() {
        foreach (Transform child in SkinPanelSecond.transform) {
            Destroy(child.gameObject);
        }
    }

    public void onSkinScrollBarValueCHange() {
        // The offset is (content height - viewport height) * value. Value 0 leaves the content at
        // 0, and value 1 raises it by the full overflow; for example, 440 and 300 at 0.5 give 70.
        float yValue = SkinPanelSecond.GetComponent<RectTransform>().sizeDelta.y * SkinScrollbar.GetComponent<Scrollbar>().value - SkinPanelFirst.GetComponent<RectTransform>().sizeDelta.y * SkinScrollbar.GetComponent<Scrollbar>().value;
        SkinPanelSecond.GetComponent<RectTransform>().localPosition = new Vector3(0, yValue, 0); 
    }

    public void onTankScrollBarValueCHange() {
        float yValue = TankPanelSecond.GetComponent<RectTransform>().sizeDelta.y * TankScrollbar.GetComponent<Scrollbar>().value - TankPanelFirst.GetComponent<RectTransform>().sizeDelta.y * TankScrollbar.GetComponent<Scrollbar>().value;
        TankPanelSecond.GetComponent<RectTransform>().localPosition = new Vector3(0, yValue, 0); 
    }


    private float getPercentOfSkinView() {
        float rapport = SkinPanelFirst.GetComponent<RectTransform>().sizeDelta.y / SkinPanelSecond.GetComponent<RectTransform>().sizeDelta.y;
        return rapport * 100;
    }

    private float getPercentOfTankView() {
        float rapport = TankPanelFirst.GetComponent<RectTransform>().sizeDelta.y / TankPanelSecond.GetComponent<RectTransform>().sizeDelta.y;
        return rapport * 100;
    }

    public void changeScene(){
        SceneManager.LoadScene("map1");
    }

}
