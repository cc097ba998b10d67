/*
 * These xUnit tests drive the example's scenes frame by frame through the static Game helpers and
 * check what the scenes build. The tests share one static world (Engine.objects, Input.keys), so
 * each test begins with Load, which clears both before a scene starts. Sign-in goes through a
 * MySQL account table, and the arena and lobby tests go through a relay. A second copy of the
 * example is started as its own process, and its printed listing is checked alongside this
 * player's objects. Anything that waits on the database or the network is polled with RunUntil
 * rather than a fixed frame count.
 */
using System.Linq;
using System.Text.RegularExpressions;
using MySqlConnector;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game;
using Object = UnityEngine.Object;

public class SignInTests
{
    /// <summary>
    /// INSERT IGNORE lets a repeated run skip a duplicate row instead of failing. Only the SHA2
    /// hash of "tank" is stored, so only that password should match.
    /// </summary>
    static void signIn(string password)
    {
        // The using block closes the connection before the scene loads.
        using (var connection = new MySqlConnection(Scenes.database))
        {
            connection.Open();
            var insert = new MySqlCommand("INSERT IGNORE INTO account (pseudo, password) VALUES (@pseudo, SHA2(@password, 256))", connection);
            insert.Parameters.AddWithValue("@pseudo", "tester");
            insert.Parameters.AddWithValue("@password", "tank");
            insert.ExecuteNonQuery();
        }
        Load("Connexion");
        Find("Pseudo").GetComponent<InputField>().text = "tester";
        Find("Password").GetComponent<InputField>().text = password;
        Click("Connexion");
    }

    [Fact]
    public void RightPasswordFillsPlayerDataAndOpensTheGarage()
    {
        signIn("tank");
        // Sign-in finishes some frames after the click, so the test waits for the garage GUI
        // before it reads PlayerData.
        RunUntil(() => Find("GUI") != null);
        Assert.Equal("tester", Find("PlayerData").GetComponent<PlayerData>().pseudo);
        Assert.True(Find("PlayerData").GetComponent<PlayerData>().IdPlayer > 0);
    }

    [Fact]
    public void WrongPasswordShowsTheErrorAndStays()
    {
        signIn("wrong");
        // The 20 extra frames give a delayed scene change time to happen, and the Connexion button
        // must still be there afterwards.
        RunUntil(() => Find("ErrorText").GetComponent<Text>().enabled);
        Run(20);
        Assert.NotNull(Find("Connexion"));
    }
}

public class GarageTests
{
    [Fact]
    public void ClicksChooseTankAndSkinScrollbarsMoveAndPlayKeepsTheChoice()
    {
        Load("Garage");
        Assert.Equal("TigerGreen", Skin(Find("Tiger(Clone)")));
        Assert.Equal(3, Count("SkinView(Clone)"));
        Assert.Equal(350, ((RectTransform)Find("TankPanelSecond").transform).sizeDelta.y);
        Assert.Equal(200f / 230, Find("SkinScrollbar").GetComponent<Scrollbar>().size, 4);
        Run(10);
        // After 10 frames the showcased tank must have turned more than 5 degrees on its own.
        Assert.True(Find("Tiger(Clone)").transform.rotation.eulerAngles.y > 5);

        // Index 2 is the third skin view.
        Click("SkinView(Clone)", 2);
        Assert.Equal("TigerSnow", Skin(Find("Tiger(Clone)")));
        // Choosing the third tank replaces the Tiger with a Panzer, which starts with its first
        // skin.
        Click("TankView(Clone)", 2);
        Assert.Null(Find("Tiger(Clone)"));
        Assert.Equal("PanzerGrey", Skin(Find("Panzer(Clone)")));
        Assert.Equal(-230, Scenes.Find("SkinView(Clone)", 3).transform.localPosition.y);
        Click("SkinView(Clone)", 3);
        // Setting the value runs onValueChanged through the stub's setter, and that must move the
        // skin panel to a height of 100.
        Find("SkinScrollbar").GetComponent<Scrollbar>().value = 1;
        Assert.Equal(100, Find("SkinPanelSecond").transform.localPosition.y, 3);

        Click("Play");
        Run(1);
        TankChoice choice = Find("TankChoice").GetComponent<TankChoice>();
        // The tuple checks the chosen tank 2, colour 3 and the network scene in one assertion.
        Assert.Equal((2, 3, true), (choice.indexOfTank, choice.indexOfColor, Find("NetworkController") != null));
    }
}

public class ArenaTests
{
    // Sherman with skin Navy; the relay has no map1 yet, so this player creates it.
    static GameObject enterArena()
    {
        // online: true points the network layer at a new local relay before the garage loads.
        Load("Garage", online: true);
        Click("TankView(Clone)", 1);
        Click("SkinView(Clone)", 1);
        Click("Play");
        // Entering the room is asynchronous, so the test waits until the network controller exists
        // and the wait panel is gone.
        RunUntil(() => Find("NetworkController") != null && Find("PanelWait") == null);
        return Find("Sherman(Clone)");
    }

    [Fact]
    public void EachPlayerSeesTheOthersTankWithItsSkinAndItsMoves()
    {
        GameObject tank = enterArena();
        // The first player in a new room is its master client.
        Assert.True(PhotonNetwork.isMasterClient);
        Assert.Equal("ShermanNavy", Skin(tank));
        Assert.True(tank.GetComponent<TankSync>().enabled);
        Assert.Equal("PivotCamera", Find("Main Camera").transform.parent.gameObject.name);
        float turned = Find("Windmill").transform.rotation.eulerAngles.y;
        Run(10);
        // The expected value is 9 degrees more and is compared without wrapping, so it holds only
        // while turned stays below 351.
        Assert.Equal(turned + 45 * 0.2f, Find("Windmill").transform.rotation.eulerAngles.y, 3);
        // A shell that exploded on the wall is gone for a later joiner; one fired backwards hits
        // nothing, so it is still flying when the second player looks.
        Input.keys.Add(KeyCode.Mouse0);
        // One frame with the button held fires one shell, and clearing the keys keeps a second one
        // from firing.
        Run(1);
        Input.keys.Clear();
        RunUntil(() => Find("Shell(Clone)") == null);
        // Turning the turret half a circle makes the next shell fly away from the wall.
        tank.transform.FindChild("BaseCanon").Rotate(0, 180, 0);
        Input.keys.Add(KeyCode.Mouse0);
        Run(1);
        Input.keys.Clear();

        // The second process chooses the default tank, joins, prints its listing, drives forward
        // and turns its turret with the mouse.
        string other = SecondPlayer("Garage", "run 5\nclick Play\nrun 40\nshow\npress Z\nmouse X 5\nrun 40");
        // The second player must see this player's Sherman with the Navy skin.
        Assert.Contains("Sherman(Clone)/Hull (0.00, 0.00, 0.00) (0.00, 0.00, 0.00) materials ShermanNavy", other);
        // Only the backward shell may still be listed with a Fire trail; the first one has already
        // exploded.
        Assert.Single(Regex.Matches(other, @"Shell\(Clone\)/Trail .* color Fire"));
        GameObject copy = Find("Tiger(Clone)");
        Assert.False(copy.GetComponent<PhotonView>().isMine);
        Assert.Equal("TigerGreen", Skin(copy));
        // The copy's forward movement and its turret turn both come from the second player's Z
        // press and mouse input.
        Assert.True(copy.transform.position.z > 0.01f);
        Assert.True(copy.transform.FindChild("BaseCanon").rotation.eulerAngles.y > 100);
    }

    [Fact]
    public void KeysDriveAndTurnTheTankMouseTiltsTheCameraAndTheBarrelAimsAtTheWall()
    {
        GameObject tank = enterArena();
        Transform baseCanon = tank.transform.FindChild("BaseCanon"), pivotCanon = baseCanon.FindChild("PivotCanon");
        // Z and D are held and Mouse Y stays at 10 for the whole 50 frames.
        Input.keys.UnionWith(new[] { KeyCode.Z, KeyCode.D });
        Input.axes["Mouse Y"] = 10;
        Run(50);
        Input.axes["Mouse Y"] = 0;
        Assert.True(tank.transform.position.z > 4.5f);
        Assert.Equal(5, tank.transform.rotation.eulerAngles.y, 2);
        Assert.Equal(0, baseCanon.forward.x, 3);
        // The camera pivot's tilt follows Mouse Y on its z axis and should reach 10 degrees.
        Assert.Equal(10, baseCanon.FindChild("PivotCamera").rotation.eulerAngles.z, 2);
        Transform camera = Find("Main Camera").transform;
        Assert.True(Physics.Raycast(camera.position, camera.forward, out RaycastHit hit, 300));
        Assert.Equal("Wall", hit.collider.gameObject.name);
        // A dot product above 0.99 means the barrel points within about 8 degrees of the spot the
        // camera ray hits.
        Assert.True(Vector3.Dot(pivotCanon.forward, (hit.point - pivotCanon.position).normalized) > 0.99f);
    }

    [Fact]
    public void LeftButtonFiresAColouredShellEvery07SecondsThatPassesTanksAndExplodesOnTheWall()
    {
        enterArena();
        Run(50);
        // The Panzer is put in the shells' path at z 15 to show that shells pass through tanks.
        Object.Instantiate(Engine.prefabs["Tank/Panzer"], new Vector3(0, 0, 15), Quaternion.identity);
        Input.keys.Add(KeyCode.Mouse0);
        Run(35);
        // After 35 frames only one shell has fired, and the second appears within the next 2
        // frames.
        Assert.Equal(1, Count("Shell(Clone)"));
        Assert.Equal("Fire", Find("Trail").GetComponent<ParticleSystem>().color.name);
        Run(2);
        Input.keys.Clear();
        Assert.Equal(2, Count("Shell(Clone)"));
        RunUntil(() => Find("Shell(Clone)") == null);
        // Both explosions lie beyond z 25, past the Panzer at z 15.
        Assert.Equal(2, Engine.objects.Count(go => go.name == "Explosion(Clone)" && go.transform.position.z > 25));
    }
}

public class LobbyTests
{
    [Fact]
    public void LobbyCreatesRoomTestListsItJoinsItAndSpawnsATank()
    {
        Load("Lobby", online: true);
        RunUntil(() => Find("btCreat") != null);
        // The lobby buttons appear only after the relay reports that the player joined the lobby.
        Assert.Equal("Statut : JoinedLobby", Find("ServerStatuText").GetComponent<Text>().text);
        Click("btCreat");
        RunUntil(() => Find("PanelRoom") != null && Find("PanelLobby") == null);
        Assert.Equal("isMasterClient : True", Find("masterStatut").GetComponent<Text>().text);
        Click("btSpawn");
        // Spawning a tank closes the room panel, and the new Tiger is driven by this player.
        Assert.Null(Find("PanelRoom"));
        Assert.True(Find("Tiger(Clone)").GetComponent<TankControler>().enabled);

        // The second player sees "test" listed, fails to create it again, then joins it.
        string[] shows = SecondPlayer("Lobby", "run 40\nshow\nclick btCreat\nrun 20\nshow\nclick btRejoindre\nrun 20\nshow").Split("Main Camera ");
        Assert.Matches("roomName .* text \"test\"", shows[1]);
        Assert.Contains("btRejoindre", shows[1]);
        Assert.Contains("Statut : JoinedLobby", shows[2]);
        Assert.Contains("isMasterClient : False", shows[3]);
        Assert.Contains("Canvas/PanelRoom/btSpawn", shows[3]);
        Assert.Contains("Tiger(Clone)", shows[3]);
    }
}
