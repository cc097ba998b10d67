// The host's scenes and prefabs, built in code with blank placeholder art, as the scene files would hold them.
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Register must run before Engine.Load. It fills Engine.prefabs and Engine.scenes, and each scene
/// builder runs after Load has destroyed the previous scene's root objects.
/// </summary>
public static class Scenes
{
    // Each tank has its own number of skins.
    static readonly (string name, string[] skins)[] tankModels =
    {
        ("Tiger", new[] { "Green", "Desert", "Snow" }),
        ("Sherman", new[] { "Olive", "Navy" }),
        ("Panzer", new[] { "Grey", "Black", "Red", "Camo" }),
    };

    public static readonly string database = Environment.GetEnvironmentVariable("TANKS_DB") ?? "Server=localhost;Database=tanks;User ID=tanks;Password=tanks";

    public static void Register()
    {
        GameObject explosion = new GameObject("Explosion", e => e.AddComponent<ParticleSystem>());
        // Registered ahead of the tanks, since each tank's builder reads this key; looking up a
        // key that is not there throws KeyNotFoundException.
        Engine.prefabs["AmmoPrefabs/Shell"] = new GameObject("Shell", shell =>
        {
            shell.AddComponent<PhotonView>();
            shell.AddComponent<Rigidbody>();
            Collider collider = shell.AddComponent<Collider>();
            // Step counts an overlap when the centres are closer than the summed radii, so a shell
            // meets a tank's 1.5 collider within 1.7.
            collider.radius = 0.2f;
            collider.isTrigger = true;
            GameObject trail = Make("Trail", shell);
            trail.AddComponent<ParticleSystem>();
            BulletControler bullet = shell.AddComponent<BulletControler>();
            bullet.colorOfBullet = new[] { new Gradient("Fire"), new Gradient("Plasma") };
            Wire(bullet, ("particleChild", trail), ("explosionParticlePrefabs", explosion), ("speed", 20f));
            shell.AddComponent<SyncPosAndRot>();
        });
        // One prefab per model, under "Tank/" plus its name, e.g. "Tank/Panzer" with four skins.
        foreach (var model in tankModels) Engine.prefabs["Tank/" + model.name] = Tank(model.name, model.skins);
        Engine.scenes["Connexion"] = Connexion;
        Engine.scenes["Garage"] = Garage;
        Engine.scenes["map1"] = Map1;
        Engine.scenes["Lobby"] = Lobby;
    }

    /// <summary>
    /// Made once, outside the builder, so all tanks from this prefab share these arrays. They
    /// follow the skins by index, e.g. ShermanOlive then ShermanNavy.
    /// </summary>
    static GameObject Tank(string name, string[] skins)
    {
        Material[] materials = skins.Select(skin => new Material(name + skin)).ToArray();
        Sprite[] thumbnails = skins.Select(skin => new Sprite(name + skin)).ToArray();
        return new GameObject(name, tank =>
        {
            tank.tag = "myTank";
            tank.AddComponent<PhotonView>();
            tank.AddComponent<Rigidbody>();
            tank.AddComponent<Collider>().radius = 1.5f;
            MeshRenderer hull = Make("Hull", tank).AddComponent<MeshRenderer>();
            // Both renderers handed to TankControler carry a material named "Paint", the name
            // given as materialName below; "Tracks" is the only other.
            hull.sharedMaterials = new[] { new Material("Paint"), new Material("Tracks") };
            GameObject baseCanon = Make("BaseCanon", tank, new Vector3(0, 1, 0));
            MeshRenderer turret = baseCanon.AddComponent<MeshRenderer>();
            turret.sharedMaterials = new[] { new Material("Paint") };
            // Positions are local, so before rotation the barrel sits at (0, 1.3, 2) from the
            // tank: 1 + 0.3 up, 0.5 + 1.5 forward.
            GameObject barrel = Make("Canon", Make("PivotCanon", baseCanon, new Vector3(0, 0.3f, 0.5f)), new Vector3(0, 0, 1.5f));
            barrel.tag = "canon";
            barrel.AddComponent<Collider>().radius = 0.3f;
            // A spawned tank thus takes two consecutive view ids, root first, e.g. 1001 and 1002
            // for player 1's first tank.
            barrel.AddComponent<PhotonView>();
            barrel.AddComponent<FireControler>().ammoPrefabs = Engine.prefabs["AmmoPrefabs/Shell"];
            GameObject pivotCamera = Make("PivotCamera", baseCanon, new Vector3(0, 1, 0));
            Make("TargetCamera", pivotCamera, new Vector3(0, 1, -6));
            Make("LookCamera", pivotCamera, new Vector3(0, 0.5f, 4));
            TankControler controler = tank.AddComponent<TankControler>();
            controler.tankName = name;
            controler.meshRendererForModifyMaterial = new[] { hull, turret };
            controler.materialName = "Paint";
            controler.newMaterial = materials;
            controler.SpriteSkinMiniature = thumbnails;
            // Engine.Frame starts and updates only enabled behaviours, so TankSync stays idle
            // until something enables it.
            tank.AddComponent<TankSync>().enabled = false;
        });
    }

    /// <summary>
    /// The error text starts disabled, so Show prints no text for it until it is enabled.
    /// </summary>
    static void Connexion()
    {
        GameObject canvas = Make("Canvas");
        GameObject bdd = Make("BDDManager");
        Wire(bdd.AddComponent<BDDReadAndWrite>(), ("connectionString", database));
        InputField pseudo = Make("Pseudo", canvas).AddComponent<InputField>();
        InputField password = Make("Password", canvas).AddComponent<InputField>();
        Text error = Make("ErrorText", canvas).AddComponent<Text>();
        error.text = "Wrong pseudo or password";
        error.enabled = false;
        GameObject playerData = Make("PlayerData");
        playerData.AddComponent<PlayerData>();
        ConnexionGuiController gui = canvas.AddComponent<ConnexionGuiController>();
        Wire(gui, ("bddManager", bdd), ("pseudoField", pseudo), ("psswdField", password), ("errorText", error), ("nextScene", "Garage"), ("playerData", playerData));
        Button("Connexion", canvas, gui.buttonConnexion);
    }

    static void Garage()
    {
        Make("TankChoice").AddComponent<TankChoice>();
        TankSelector selector = Make("SpawnTankController", null, new Vector3(0, 0, 5)).AddComponent<TankSelector>();
        // Prefabs and miniatures both follow the order of tankModels, so index 1 is Sherman in
        // both lists.
        selector.tankPrefabs = tankModels.Select(model => Engine.prefabs["Tank/" + model.name]).ToArray();
        Wire(selector, ("TankMiniature", tankModels.Select(model => new Sprite(model.name)).ToArray()), ("speedRotate", 30f));
        GUITankSelectorController gui = Make("GUI").AddComponent<GUITankSelectorController>();
        // Each Second panel is made a child of its First panel, and Panel gives all four a height
        // of 200.
        GameObject skinView = Panel("SkinPanelFirst", gui.gameObject), tankView = Panel("TankPanelFirst", gui.gameObject);
        Scrollbar skinBar = Make("SkinScrollbar", gui.gameObject).AddComponent<Scrollbar>();
        // The listeners are added here in code, so each change of a scrollbar's value, such as the
        // host's scroll command, reaches the gui handler.
        skinBar.onValueChanged.AddListener(gui.onSkinScrollBarValueCHange);
        Scrollbar tankBar = Make("TankScrollbar", gui.gameObject).AddComponent<Scrollbar>();
        tankBar.onValueChanged.AddListener(gui.onTankScrollBarValueCHange);
        // Wire also fills private fields. The two Thumbnail objects go in as prefabs and are not
        // children of any scene object.
        Wire(gui, ("SkinPanelFirst", skinView), ("SkinPanelSecond", Panel("SkinPanelSecond", skinView)), ("SkinScrollbar", skinBar.gameObject),
            ("prefabsSkinViewImage", Thumbnail("SkinView")), ("TankPanelFirst", tankView), ("TankPanelSecond", Panel("TankPanelSecond", tankView)),
            ("TankScrollbar", tankBar.gameObject), ("prefabsTankViewImage", Thumbnail("TankView")), ("scriptTankSelector", selector));
        Button("Play", gui.gameObject, gui.changeScene);
    }

    static void Map1()
    {
        Make("Main Camera", null, new Vector3(0, 3, -6));
        GameObject wait = Make("PanelWait");
        Make("WaitText", wait).AddComponent<Text>().text = "Joining map1...";
        Wire(Make("NetworkController").AddComponent<NetworkController>(), ("panelWait", wait));
        // A radius-10 sphere centred 40 ahead, so a Raycast from (0, 1, 0) along z hits it 30
        // away.
        Make("Wall", null, new Vector3(0, 1, 40)).AddComponent<Collider>().radius = 10;
        Make("Windmill", null, new Vector3(15, 0, 20)).AddComponent<Rotate>().speed = 45;
    }

    static void Lobby()
    {
        Make("Main Camera", null, new Vector3(0, 3, -6));
        GameObject canvas = Make("Canvas");
        Make("ServerStatuText", canvas).AddComponent<Text>();
        Make("masterStatut", canvas).AddComponent<Text>();
        GameObject lobby = Make("PanelLobby", canvas), room = Make("PanelRoom", canvas), roomName = Make("roomName", lobby);
        roomName.AddComponent<Text>();
        GuiController gui = canvas.AddComponent<GuiController>();
        GameObject networkData = Make("NetworkData");
        // Placed by the scene rather than by PhotonNetwork.Instantiate, this view keeps owner 0,
        // so isMine is false for every player.
        networkData.AddComponent<PhotonView>();
        NetworkData data = networkData.AddComponent<NetworkData>();
        data.nameOftank = tankModels[0].name;
        GameObject create = Button("btCreat", lobby, gui.createRoom), join = Button("btRejoindre", lobby, gui.rejoindreRoom);
        // Inactive buttons are skipped by Find and Show until something activates them.
        create.SetActive(false);
        join.SetActive(false);
        // btSpawn gets two listeners: gui.spawnTank is added first, then data.spawnTank.
        Button("btSpawn", room, gui.spawnTank).GetComponent<Button>().onClick.AddListener(data.spawnTank);
        Wire(gui, ("btCreat", create), ("roomName", roomName), ("btRejoindre", join), ("PanelLobby", lobby), ("PanelRoom", room));
    }

    /// <summary>
    /// A null parent leaves the object at the root, and the position is local to the parent.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, Vector3 position = default)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent?.transform);
        go.transform.localPosition = position;
        return go;
    }

    static GameObject Button(string name, GameObject parent, Action onClick)
    {
        GameObject go = Make(name, parent);
        go.AddComponent<Button>().onClick.AddListener(onClick);
        return go;
    }

    static GameObject Panel(string name, GameObject parent)
    {
        GameObject go = Make(name, parent);
        ((RectTransform)go.transform).sizeDelta = new Vector2(100, 200);
        return go;
    }

    static GameObject Thumbnail(string name) => new GameObject(name, go =>
    {
        go.AddComponent<Image>();
        go.AddComponent<Button>();
    });

    // What the editor's inspector does: sets a script's serialized fields, private ones too.
    static void Wire(object target, params (string field, object value)[] fields)
    {
        // The lookup is on the runtime type, so private fields of a base class are not found. An
        // unknown name gives a null FieldInfo and a NullReferenceException.
        foreach (var (field, value) in fields)
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>
    /// Only active objects count, in Engine.objects order. No match, or an index past the last,
    /// makes ElementAt throw ArgumentOutOfRangeException, which the host prints.
    /// </summary>
    public static GameObject Find(string name, int index = 0) =>
        Engine.objects.Where(go => go.name == name && go.activeInHierarchy).ElementAt(index);

    // What the screen would show: each active object's path and pose, and what it displays.
    public static string Show()
    {
        var screen = new StringBuilder();
        foreach (GameObject go in Engine.objects.Where(o => o.activeInHierarchy))
        {
            var rect = (RectTransform)go.transform;
            screen.Append($"{Path(rect)} {rect.position} {rect.rotation.eulerAngles}");
            // Objects with a zero height print no height, so only sized objects such as panels
            // show one.
            if (rect.sizeDelta.y != 0) screen.Append($" height {rect.sizeDelta.y}");
            // Components add their pieces in component order. A disabled Text or an unlisted type
            // adds nothing, and a null sprite or particle colour leaves only the label, as in "
            // sprite ".
            foreach (Component c in go.GetComponents<Component>())
                screen.Append(c switch
                {
                    Text text when text.enabled => $" text \"{text.text}\"",
                    InputField field => $" field \"{field.text}\"",
                    MeshRenderer renderer => " materials " + string.Join(",", renderer.sharedMaterials.Select(m => m.name)),
                    Image image => " sprite " + image.overrideSprite?.name,
                    ParticleSystem particles => " color " + particles.color?.name,
                    Scrollbar bar => $" scrollbar size {bar.size} value {bar.value}",
                    _ => "",
                });
            screen.AppendLine();
        }
        return screen.ToString();
    }

    /// <summary>
    /// Names are joined from the root down, so a spawned Tiger's barrel prints as
    /// "Tiger(Clone)/BaseCanon/PivotCanon/Canon".
    /// </summary>
    static string Path(Transform t) => t.parent == null ? t.gameObject.name : Path(t.parent) + "/" + t.gameObject.name;
}
