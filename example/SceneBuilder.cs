/*
 * Creates the whole scene as plain GameObjects in a fixed order. Build first makes an inactive
 * Prefabs holder, then calls one builder per area, and each builder parents its templates under
 * that holder so they stay inactive. Node creates and parents objects, Set writes fields or
 * settable properties by reflection through base types, and Asset makes named placeholder assets.
 * Positions are derived from TableCentre and from the seat and height tables shared with the menu
 * builder. The chess UI is linked to its ChessGUI module only after BuildGui, since that is where
 * the module is created.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VRStandardAssets.Utils;
using Object = UnityEngine.Object;

// Builds the scene in code, as Unity's scene file would: placeholder objects (no art) carrying the
// game's own components with their serialized fields set.
public static partial class SceneBuilder
{
    /// <summary>
    /// Centre of the play table. The camera, reference room, menus, GUI rig, decor and bundle room
    /// instances are all placed from it.
    /// </summary>
    static readonly Vector3 TableCentre = new Vector3(4f, 0f, 4f);
    /// <summary>
    /// Seats and SeatFacing are read by the same index, as are Heights and HeightY; the camera rig
    /// starts at seat 0 and height 0.
    /// </summary>
    static readonly string[] Seats = { "default", "north", "west", "east" };
    static readonly Vector3[] SeatFacing = { new Vector3(0, 0, 1), new Vector3(0, 0, -1), new Vector3(1, 0, 0), new Vector3(-1, 0, 0) };
    static readonly string[] Heights = { "level", "lower", "lowest", "highest" };
    static readonly float[] HeightY = { 1.0f, 0.85f, 0.7f, 1.3f };
    /// <summary>
    /// Each piece's type is its index plus one, so Pawn gets 1 and King gets 6.
    /// </summary>
    static readonly string[] PieceNames = { "Pawn", "Rook", "Knight", "Bishop", "Queen", "King" };

    /// <summary>
    /// Holder for templates. Build deactivates it, so everything parented to it stays inactive in
    /// the scene.
    /// </summary>
    static Transform prefabs;

    /// <summary>
    /// The prefabs holder must exist before any builder runs, and BuildGui must run before the
    /// lookup at the end, which finds the ChessGUI it made.
    /// </summary>
    public static void Build()
    {
        prefabs = Node("Prefabs").transform;
        prefabs.gameObject.SetActive(false);

        BuildMain();
        BuildCameraRig();
        Node("EventSystem").AddComponent<GazeInteractionInputModule>();
        BuildRoom("referenceroom", "ReferenceRoom", null, TableCentre);
        BuildBundles();
        ChessUI chessUI = BuildChess();
        MagicTableGame attract = Node("attractmode").AddComponent<MagicTableGame>();
        Set(attract, "label", "Attract Mode");
        Set(attract, "token", "attractmode");
        BuildAvatars();
        Node("MusicPlayer").AddComponent<AudioSource>().gameObject.AddComponent<MusicPlayer>();
        Set(Node("InstallStockfish").AddComponent<InstallStockfish>(), "RunSelfAtStart", true);
        BuildDecor();

        BuildGui();
        // FindObjectOfType finds only active objects; the ChessGUI sits under the active rig, so
        // the lookup succeeds once BuildGui has run.
        chessUI.chessGUIModule = Object.FindObjectOfType<ChessGUI>();
    }

    internal static GameObject Node(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            // worldPositionStays false keeps the new object's local position, rotation and scale
            // unchanged; with no parent the object stays at the scene root.
            go.transform.SetParent(parent, false);
        }
        return go;
    }

    static GameObject Node(string name, Transform parent, Vector3 localPosition)
    {
        GameObject go = Node(name, parent);
        go.transform.localPosition = localPosition;
        return go;
    }

    // Sets a serialized field (or, for engine components, the property it is kept in), public or
    // not, declared on the type or a base type; an int given for an enum field is converted.
    internal static void Set(object target, string field, object value)
    {
        // DeclaredOnly plus the walk up BaseType finds a base class's private fields, which
        // GetField on the derived type alone does not return.
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo f = type.GetField(field, flags);
            if (f != null)
            {
                // At each level a field wins over a property of the same name, and the first level
                // that has either one ends the search.
                f.SetValue(target, Convert(value, f.FieldType));
                return;
            }
            PropertyInfo p = type.GetProperty(field, flags);
            // GetSetMethod(true) accepts a non-public setter; a read-only property is passed over
            // and the search moves on to the base type.
            if (p != null && p.GetSetMethod(true) != null)
            {
                p.SetValue(target, Convert(value, p.PropertyType));
                return;
            }
        }
        // If no level matches, this throws instead of skipping, so a misspelt name fails while the
        // scene is being built.
        throw new MissingFieldException(target.GetType().Name, field);
    }

    static object Convert(object value, Type type)
    {
        // Only an int headed for an enum is converted, so Set(chessPiece, "color", 1) stores the
        // enum value 1; any other mismatch reaches SetValue unchanged and makes it throw.
        return type.IsEnum && value is int ? Enum.ToObject(type, (int)value) : value;
    }

    // A placeholder asset (clip, material, texture), as the asset database would hand it over.
    static T Asset<T>(string name) where T : Object
    {
        // nonPublic true allows a non-public parameterless constructor; only the name is set
        // afterwards.
        T asset = (T)Activator.CreateInstance(typeof(T), true);
        asset.name = name;
        return asset;
    }

    static void BuildMain()
    {
        GameObject go = Node("Main");
        go.AddComponent<OculusPlatform>();
        go.AddComponent<AudioSource>();
        DeveloperUI developerUI = go.AddComponent<DeveloperUI>();
        DLC_Manager dlc = go.AddComponent<DLC_Manager>();
        Set(dlc, "test_DLC_Version", 0);
        // The hotkey names match the tokens of the two room bundles made in BuildBundles.
        Set(dlc, "hotKeyBundleNames", new[] { "studyroom", "starshiplounge" });
        Set(dlc, "startLoc", Vector3.zero);
        Main main = go.AddComponent<Main>();
        main.butonClickSound = Asset<AudioClip>("ButtonClick");
        main.butonEnterSound = Asset<AudioClip>("ButtonEnter");
        // A template under prefabs, so it stays inactive; Main keeps the reference.
        GameObject rpgTable = Node("RPGTable", prefabs);
        Set(rpgTable.AddComponent<MagicTable>(), "size", 1);
        main.RPGTablePrefab = rpgTable;

        // (4, 0, 4) + (-1, 1.2, 0) puts the developer menus at (3, 1.2, 4).
        Transform menus = Node("DeveloperMenus", null, TableCentre + new Vector3(-1f, 1.2f, 0f)).transform;
        // The developer menus and the camera's reticle canvas are the game UI that F1 hides.
        menus.gameObject.AddComponent<GameUI>();
        Transform devMenu = Node("Menu_Developer", menus).transform;
        // shows and buttons are parallel arrays: button i calls shows[i] and sits 0.08 × i below
        // the menu's origin.
        UnityAction[] shows = { developerUI.ShowUserInfo, developerUI.ShowFriendsList, developerUI.ShowRoomInfo, developerUI.ShowConnectionInfo };
        string[] buttons = { "UserInfoButton", "FriendsListButton", "RoomInfoButton", "ConnectionInfoButton" };
        for (int i = 0; i < shows.Length; i++)
        {
            MakeButton(devMenu, buttons[i], shows[i]).transform.localPosition = new Vector3(0f, -0.08f * i, 0f);
        }
        // The friends list is built on its own below, since it holds a list box instead of a text.
        foreach (string menu in new[] { "Menu_UserInfo", "Menu_RoomInfo", "Menu_ConnectionInfo" })
        {
            MakeText(Node(menu, menus).transform, "InfoText");
        }
        Transform listBox = Node("UserListBox", Node("Menu_FriendsList", menus).transform).transform;
        listBox.gameObject.AddComponent<UIUserListBox>();
        // Four list items 0.08 apart, each with an ID text and a connect button that gets no
        // listener.
        for (int i = 0; i < 4; i++)
        {
            Transform item = Node("UserListBoxItem" + i, listBox, new Vector3(0f, -0.08f * i, 0f)).transform;
            item.gameObject.AddComponent<UIUserListBoxItem>();
            MakeText(item, "OculusID");
            MakeButton(item, "ConnectButton", null);
        }
    }

    static void BuildCameraRig()
    {
        // (4, 1.0, 3.3) is the default seat's spot, 0.7 along -Z from the table centre, at the
        // first height of 1.0.
        GameObject rig = Node("CameraRig", null, TableCentre + new Vector3(0f, HeightY[0], -0.7f));
        GameObject cam = Node("MainCamera", rig.transform);
        // Camera.main finds the camera by this tag.
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<Skybox>().material = Asset<Material>("Skybox_Default");
        cam.AddComponent<VRCameraFade>();
        VRInput input = cam.AddComponent<VRInput>();

        // Half a metre in front of the camera; the reticle, selection bar and FPS counter sit on
        // this canvas.
        GameObject ui = Node("CameraCanvas", cam.transform, new Vector3(0f, 0f, 0.5f));
        Canvas canvas = ui.AddComponent<Canvas>();
        ui.AddComponent<GameUI>();
        // The camera UI is added after the canvas exists, because its private field is set to that
        // canvas.
        Set(cam.AddComponent<VRCameraUI>(), "m_Canvas", canvas);
        Image selection = Node("SelectionBar", ui.transform).AddComponent<Image>();
        Reticle reticle = Node("Reticle", ui.transform).AddComponent<Reticle>();
        MakeText(ui.transform, "FPSCounter").gameObject.AddComponent<VRFPSCounter>();

        // The raycaster is wired to this camera's transform, the reticle and selection bar on the
        // canvas and the VRInput added above, with a ray 100 units long.
        VRGazeRaycaster raycaster = cam.AddComponent<VRGazeRaycaster>();
        Set(raycaster, "m_Camera", cam.transform);
        Set(raycaster, "m_Reticle", reticle);
        Set(raycaster, "m_Selection", selection);
        Set(raycaster, "m_VrInput", input);
        Set(raycaster, "m_RayLength", 100f);
    }

    /// <summary>
    /// The room is built under parent at position, with a light, a table with four chairs and the
    /// seat teleport tree. BuildBundles reuses this for the bundle rooms under prefabs.
    /// </summary>
    static GameRoom BuildRoom(string token, string label, Transform parent, Vector3 position)
    {
        GameObject go = Node(label, parent, position);
        GameRoom room = go.AddComponent<GameRoom>();
        Set(room, "label", label);
        Set(room, "token", token);
        Set(room, "roomSize", 1);
        Set(room, "DirectionalLight", Node("DirectionalLight", go.transform).AddComponent<Light>());
        GameObject table = Node("Table", go.transform);
        table.AddComponent<MagicTable>();
        Set(room, "StandardTableObject", table);
        // sides and offsets are parallel arrays: chair i gets placement i (North 0, East 1, South
        // 2, West 3) and fills the room field named side plus "ChairObject".
        string[] sides = { "North", "East", "South", "West" };
        Vector3[] offsets = { new Vector3(0, 0, 0.7f), new Vector3(0.7f, 0, 0), new Vector3(0, 0, -0.7f), new Vector3(-0.7f, 0, 0) };
        for (int i = 0; i < 4; i++)
        {
            GameObject chair = Node("Chair" + sides[i], table.transform, offsets[i]);
            Set(chair.AddComponent<MagicTableChair>(), "placement", i);
            Set(room, sides[i] + "ChairObject", chair);
        }

        GameObject list = Node("TeleportLocations", go.transform);
        UserTeleportLocationList locations = list.AddComponent<UserTeleportLocationList>();
        Set(locations, "label", "Seats");
        Set(locations, "token", "seats");
        for (int s = 0; s < Seats.Length; s++)
        {
            // Each seat stands 0.7 against its facing: default at (0, 0, -0.7), north at (0, 0,
            // 0.7), west at (-0.7, 0, 0) and east at (0.7, 0, 0).
            Transform seat = Teleport(Seats[s], list.transform, SeatFacing[s] * -0.7f);
            for (int h = 0; h < Heights.Length; h++)
            {
                // Each seat gets four height children with tokens such as "defaultlevel" or
                // "easthighest", at y 1.0, 0.85, 0.7 and 1.3.
                Teleport(Seats[s] + Heights[h], seat, new Vector3(0f, HeightY[h], 0f));
            }
            // The seat is rotated after its children are made, and since their positions are local
            // they turn with it; each seat then faces the table centre.
            seat.rotation = Quaternion.LookRotation(SeatFacing[s]);
        }
        return room;
    }

    static Transform Teleport(string token, Transform parent, Vector3 localPosition)
    {
        // The object name gets a Location_ prefix, while label and token both stay the bare token.
        GameObject go = Node("Location_" + token, parent, localPosition);
        UserTeleportLocation location = go.AddComponent<UserTeleportLocation>();
        Set(location, "label", token);
        Set(location, "token", token);
        return go.transform;
    }

    static void BuildBundles()
    {
        // The bundle rooms are built at the origin under prefabs, so they stay inactive; their
        // bundle data places the instance at TableCentre.
        GameRoom study = BuildRoom("studyroom", "StudyRoom", prefabs, Vector3.zero);
        GameRoom lounge = BuildRoom("starshiplounge", "StarshipLounge", prefabs, Vector3.zero);
        Bundle("studyroom", DLC_BundleData.BundleTypes.RoomOnly, study.gameObject, TableCentre, null);
        Bundle("starshiplounge", DLC_BundleData.BundleTypes.RoomOnly, lounge.gameObject, TableCentre, null);
        // Background bundles carry their own skybox material and an instance at the origin.
        Bundle("bg_mountain", DLC_BundleData.BundleTypes.Background, Node("Mountains", prefabs), Vector3.zero, Asset<Material>("Skybox_Mountain"));
        Bundle("bg_asteroids", DLC_BundleData.BundleTypes.Background, Node("Asteroids", prefabs), Vector3.zero, Asset<Material>("Skybox_Asteroids"));
    }

    static void Bundle(string name, DLC_BundleData.BundleTypes type, GameObject content, Vector3 position, Material skybox)
    {
        GameObject go = Node(name + "_BundleData", prefabs);
        DLC_BundleData bundle = go.AddComponent<DLC_BundleData>();
        Set(bundle, "bundleType", type);
        Set(bundle, "prefabObjs", new[] { content });
        Set(bundle, "inactivePrefabs", new GameObject[0]);
        // Each bundle gets one active instance record, named after the content object, at position
        // with no rotation; the lighting lists start empty.
        DLC_BundleData.InstanceData instance = new DLC_BundleData.InstanceData();
        instance.instanceName = content.name;
        instance.position = position;
        instance.rotation = Quaternion.identity;
        instance.active = true;
        DLC_BundleData.AcquiredData data = new DLC_BundleData.AcquiredData();
        data.instanceData = new List<DLC_BundleData.InstanceData> { instance };
        data.meshLights = new List<DLC_BundleData.MeshLightData>();
        data.reflectionData = new List<DLC_BundleData.ReflectionProbeData>();
        data.lightmaps = new Texture2D[0];
        data.skybox = skybox;
        data.stats = string.Empty;
        Set(bundle, "data", data);
        // Path.Combine(streamingAssetsPath, "Android/") + name gives a path ending in
        // Android/studyroom for the study room, registered with the content and its bundle data
        // object.
        AssetBundle.Register(Path.Combine(Application.streamingAssetsPath, "Android/") + name, content, go);
    }

    static ChessUI BuildChess()
    {
        // The game, simulation, UI, visualization and both AI components share this one object.
        GameObject chess = Node("chess");
        chess.AddComponent<AudioSource>();
        ChessGame game = chess.AddComponent<ChessGame>();
        Set(game, "label", "Chess");
        Set(game, "token", "chess");
        chess.AddComponent<ChessSimulation>();
        ChessUI chessUI = chess.AddComponent<ChessUI>();
        Set(chessUI, "chessPiecePlacementSounds", new List<AudioClip> { Asset<AudioClip>("PiecePlaced1"), Asset<AudioClip>("PiecePlaced2") });
        chess.AddComponent<ChessVisualization>();
        chess.AddComponent<InternalAI>();
        chess.AddComponent<cgEngine>();
        Node("ChessboardUI", chess.transform).AddComponent<ChessboardUI>();

        // Wood and Marble get material values 0 and 1, in the order the manager's list holds them.
        List<GameObject> boards = new List<GameObject> { Chessboard("Wood", 0), Chessboard("Marble", 1) };
        Set(Node("ChessboardManager").AddComponent<ChessboardManager>(), "chessboardPrefabs", boards);
        List<GameObject> sets = new List<GameObject> { PieceSet("Classic"), PieceSet("Modern") };
        Set(Node("ChessPieceSetManager").AddComponent<ChessPieceSetManager>(), "chessPieceSetPrefabs", sets);
        return chessUI;
    }

    // A 0.4 m board of 0.05 m squares lying at the locators' height; gaze hits its box collider,
    // whose top face is the squares' plane.
    static GameObject Chessboard(string label, int material)
    {
        GameObject go = Node("Chessboard_" + label, prefabs);
        Chessboard board = go.AddComponent<Chessboard>();
        Set(board, "label", label);
        Set(board, "token", label.ToLowerInvariant());
        Set(board, "chessboardMaterial", material);
        // Frame locators at ±0.23 and square locators at ±0.2 give a 0.4 m playing area, eight
        // 0.05 m squares a side, all at y 0.
        Set(board, "frameFrontLeftLocator", Node("FrameFrontLeft", go.transform, new Vector3(-0.23f, 0f, -0.23f)).transform);
        Set(board, "frameRearRightLocator", Node("FrameRearRight", go.transform, new Vector3(0.23f, 0f, 0.23f)).transform);
        Set(board, "squaresFrontLeftLocator", Node("SquaresFrontLeft", go.transform, new Vector3(-0.2f, 0f, -0.2f)).transform);
        Set(board, "squaresRearRightLocator", Node("SquaresRearRight", go.transform, new Vector3(0.2f, 0f, 0.2f)).transform);
        foreach (string field in new[] { "cursorMaterial", "hintMoveMaterial", "lastMoveMaterial", "selectedPieceMaterial", "validMovesMaterial" })
        {
            // Each board gets five placeholder materials named label plus field, such as
            // Wood_cursorMaterial.
            Set(board, field, Asset<Material>(label + "_" + field));
        }
        BoxCollider box = go.AddComponent<BoxCollider>();
        // A centre of -0.01 with a height of 0.02 puts the collider's top face at y 0, the
        // locators' plane.
        box.center = new Vector3(0f, -0.01f, 0f);
        // size is a BoxCollider property, so Set takes its property branch here.
        Set(box, "size", new Vector3(0.4f, 0.02f, 0.4f));
        Set(go.AddComponent<VRGazeTarget>(), "reticleUsesNormal", true);
        return go;
    }

    static GameObject PieceSet(string label)
    {
        GameObject go = Node("ChessPieceSet_" + label, prefabs);
        ChessPieceSet set = go.AddComponent<ChessPieceSet>();
        Set(set, "label", label);
        Set(set, "token", label.ToLowerInvariant());
        foreach (string color in new[] { "White", "Black" })
        {
            for (int type = 0; type < PieceNames.Length; type++)
            {
                GameObject piece = Node(label + "_" + color + PieceNames[type], prefabs);
                ChessPiece chessPiece = piece.AddComponent<ChessPiece>();
                // White becomes 1 and Black 2; the type is the PieceNames index plus one.
                Set(chessPiece, "color", color == "White" ? 1 : 2);
                Set(chessPiece, "type", type + 1);
                // The field name is built from the colour and the piece, such as whitePawnPrefab
                // or blackKingPrefab.
                Set(set, color.ToLowerInvariant() + PieceNames[type] + "Prefab", piece);
            }
        }
        return go;
    }

    static void BuildAvatars()
    {
        AvatarManager manager = Node("AvatarManager").AddComponent<AvatarManager>();
        List<GameObject> masks = new List<GameObject>();
        // Four mask templates, each with a Face child holding an empty mesh filter and renderer.
        for (int i = 0; i < 4; i++)
        {
            GameObject mask = Node("Mask" + i, prefabs);
            GameObject face = Node("Face", mask.transform);
            face.AddComponent<MeshFilter>();
            face.AddComponent<MeshRenderer>();
            masks.Add(mask);
        }
        Set(manager, "avatarPrefabs", masks);

        // The bot's parent sits at z = 2 × 4 = 8, and the bot is at its origin.
        GameObject bot = Node("AIBot", Node("AIBotMirror", null, new Vector3(0f, 0f, 2f * TableCentre.z)).transform);
        AIMaskAvatar avatar = bot.AddComponent<AIMaskAvatar>();
        Set(avatar, "label", "AI Bot");
        Set(avatar, "token", "aibot");
        // The eyes are 0.06 apart, 0.03 on either side of the bot's origin.
        avatar.eyes = new[] { Node("LeftEye", bot.transform, new Vector3(-0.03f, 0f, 0f)).transform, Node("RightEye", bot.transform, new Vector3(0.03f, 0f, 0f)).transform };
        manager.AiBot = bot;
    }

    static void BuildDecor()
    {
        Transform decor = Node("Decor", null, TableCentre).transform;
        GameObject clouds = Node("ScrollingClouds", decor, new Vector3(0f, 4f, 0f));
        clouds.AddComponent<MeshFilter>();
        clouds.AddComponent<MeshRenderer>().material = Asset<Material>("Clouds");
        TextureScroller scroller = clouds.AddComponent<TextureScroller>();
        scroller.scrollingSpeedX = 0.01f;
        scroller.scrollBumpMap = true;

        GameObject lanterns = Node("FloatingLanterns", decor, new Vector3(2f, 1.5f, 0f));
        // GetComponent returns the mover just added, so both fields land on the same component.
        Set(lanterns.AddComponent<ChildObjectMover>(), "speedY", 0.1f);
        Set(lanterns.GetComponent<ChildObjectMover>(), "distanceY", 0.2f);
        GameObject planets = Node("OrbitingPlanets", decor, new Vector3(-2f, 2f, 2f));
        Set(planets.AddComponent<ChildObjectSpinner>(), "speed", 5f);
        // Lanterns go at local x 0 and 0.5, planets at 0.5 and 1.5.
        for (int i = 0; i < 2; i++)
        {
            Node("Lantern" + i, lanterns.transform, new Vector3(i * 0.5f, 0f, 0f));
            Node("Planet" + i, planets.transform, new Vector3(0.5f + i, 0f, 0f));
        }

        GameObject helper = Node("HelperPanel", decor, new Vector3(0f, 1.4f, 0.8f));
        helper.AddComponent<HelperPanelUI>().timeTillFade = 10f;
        MakeText(helper.transform, "HelpText", "Look at a piece to pick it up.");
    }
}
