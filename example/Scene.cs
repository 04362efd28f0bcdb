// The scenes' objects as the Unity scenes hold them, wired as the inspector would,
// and the typed commands that stand for what a player types and clicks.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Typed field names, such as "room" or "ip", each mapped to the InputField that a command types
/// into; Lobby and NetTest fill this while they build their scene.
/// </summary>
public class Scene
{
    public readonly Dictionary<string, InputField> fields = new Dictionary<string, InputField>();
    /// <summary>
    /// Click names mapped to actions that take the count written after the name; only "join" reads
    /// it, as the 1-based row to click.
    /// </summary>
    public readonly Dictionary<string, Action<int>> clicks = new Dictionary<string, Action<int>>();

    // "FIELD text" types into a field; "BUTTON [n]" clicks.
    public void Do(string command)
    {
        // The command is split at the first space only, so the text after it keeps its own spaces:
        // "room Tom's Crypt" gives "room" and "Tom's Crypt".
        string[] words = command.Trim().Split(new[] { ' ' }, 2);
        // Fields are checked before clicks. A blank or unknown first word prints the command list.
        // A count that is not a number makes int.Parse throw FormatException out of Do.
        if (fields.ContainsKey(words[0]))
            fields[words[0]].text = words.Length > 1 ? words[1] : "";
        else if (clicks.ContainsKey(words[0]))
            clicks[words[0]](words.Length > 1 ? int.Parse(words[1]) : 1);
        else
            Console.WriteLine("Commands: " + string.Join(", ", fields.Keys.Concat(clicks.Keys)) + ", quit");
    }

    public static Scene Lobby()
    {
        var scene = new Scene();
        // Load runs build at once and wakes scripts only after build returns, so every reference
        // below is wired before any Awake or OnEnable reads it, and both dictionaries are filled
        // when the scene is returned.
        Engine.Load(() =>
        {
            new GameObject("NetworkManager").AddComponent<NetworkManager>();
            Transform canvas = Child("Canvas", null);
            Lobby lobby = Add<Lobby>("Lobby", canvas);
            // The same InputField goes both to the Lobby script and to the "room" command, so
            // typed text is what the script reads.
            scene.fields["room"] = lobby.input_roomName = Add<InputField>("RoomNameInput", lobby.transform);
            scene.fields["name"] = lobby.input_playerName = Add<InputField>("PlayerNameInput", lobby.transform);
            // CreateButton is only a label on the screen; the "create" command calls CreateRoom
            // directly.
            Label("CreateButton", lobby.transform, "Create");
            lobby.lobbyContent = Child("LobbyContent", lobby.transform);
            // A prefab is an asset: its scripts stay asleep and Screen leaves it out, so only
            // copies of LobbyEntry show up as rows.
            lobby.lobbyEntryPrefab = Engine.Prefab("LobbyEntry").AddComponent<LobbyEntry>();
            lobby.lobbyEntryPrefab.roomNameText = Label("Room", lobby.lobbyEntryPrefab.transform, "");
            Label("JoinButton", lobby.lobbyEntryPrefab.transform, "Join");
            lobby.lobbyEntryPrefab.clientPrefab = Engine.Prefab("Client");
            lobby.lobbyEntryPrefab.clientPrefab.AddComponent<Client>();
            lobby.serverPrefab = Engine.Prefab("Server");
            lobby.serverPrefab.AddComponent<Server>();

            lobby.lobbyRoom = Add<LobbyRoom>("LobbyRoom", canvas);
            // The room starts inactive, so its scripts neither wake nor print on the screen until
            // it is turned on.
            lobby.lobbyRoom.gameObject.SetActive(false);
            lobby.lobbyRoomName = Label("LobbyRoomName", lobby.lobbyRoom.transform, "");
            lobby.lobbyRoom.scrollContent = Child("Players", lobby.lobbyRoom.transform);
            lobby.lobbyRoom.lobbyPlayerPrefab = Engine.Prefab("Player").AddComponent<LobbyPlayer>();
            // The name text sits on the prefab root called Player, so each copy prints as "Player:
            // <name>".
            lobby.lobbyRoom.lobbyPlayerPrefab.playerName = lobby.lobbyRoom.lobbyPlayerPrefab.gameObject.AddComponent<TextMeshProUGUI>();
            Label("ExitButton", lobby.lobbyRoom.transform, "Exit");

            // Text and image are on the Toggle object itself, giving two screen lines, for example
            // "Toggle: Off" and then "Toggle: RGBA(1.000, 0.000, 0.000, 1.000)" for offColor.
            CustomToggle toggle = Add<CustomToggle>("Toggle", canvas);
            toggle.targetText = toggle.gameObject.AddComponent<TextMeshProUGUI>();
            toggle.targetGraphic = toggle.gameObject.AddComponent<Image>();
            toggle.onText = "On";
            toggle.offText = "Off";
            toggle.onColor = new Color(0, 1, 0);
            toggle.hoverOnColor = new Color(0.5f, 1, 0.5f);
            toggle.offColor = new Color(1, 0, 0);
            toggle.hoverOffColor = new Color(1, 0.5f, 0.5f);

            Label("Text", Add<LoadingScreen>("LoadingScreen", null).transform, "Loading...");

            scene.clicks["create"] = n => lobby.CreateRoom();
            // Clicks the n-th row in the order LobbyContent holds its children. Plain "join" gives
            // 1, and 0 or a number past the last row makes ElementAt throw
            // ArgumentOutOfRangeException.
            scene.clicks["join"] = n => lobby.lobbyContent.Cast<Transform>().ElementAt(n - 1).GetComponent<LobbyEntry>().JoinRoom();
            scene.clicks["exit"] = n => lobby.lobbyRoom.ExitLobbyRoom();
            // Turning the lobby off and on again sends its scripts OnEnable once more, while Awake
            // runs only once; this stands for a return to the menu.
            scene.clicks["menu"] = n =>
            {
                lobby.gameObject.SetActive(false);
                lobby.gameObject.SetActive(true);
            };
            // The pointer handlers are called directly with an empty event, so nothing checks
            // where a pointer is.
            scene.clicks["enter"] = n => toggle.OnPointerEnter(new PointerEventData());
            scene.clicks["click"] = n => ((IPointerClickHandler)toggle).OnPointerClick(new PointerEventData());
            scene.clicks["leave"] = n => toggle.OnPointerExit(new PointerEventData());
        });
        return scene;
    }

    public static Scene NetTest()
    {
        var scene = new Scene();
        Engine.Load(() =>
        {
            // Unlike Lobby, this scene builds no NetworkManager.
            NetworkTest test = Add<NetworkTest>("NetworkTest", null);
            scene.fields["ip"] = test.ipInput = Add<InputField>("IPInput", test.transform);
            scene.fields["port"] = test.portInput = Add<InputField>("PortInput", test.transform);
            scene.fields["message"] = test.messageInput = Add<InputField>("MessageInput", test.transform);
            Label("SendButton", test.transform, "Send");
            scene.fields["myport"] = test.myPortInput = Add<InputField>("MyPortInput", test.transform);
            Label("ListenButton", test.transform, "Listen");
            // The board is a label, so its whole text prints after "MessageBoard: ".
            test.messageBoard = Label("MessageBoard", test.transform, "");
            scene.clicks["listen"] = n => test.StartListening();
            scene.clicks["send"] = n => test.SendMessage();
        });
        return scene;
    }

    static Transform Child(string name, Transform parent)
    {
        var gameObject = new GameObject(name);
        // A new GameObject starts as a root. Setting its parent moves it under that parent, and a
        // null parent leaves it a root.
        gameObject.transform.parent = parent;
        return gameObject.transform;
    }

    static T Add<T>(string name, Transform parent) where T : Component, new()
    {
        return Child(name, parent).gameObject.AddComponent<T>();
    }

    static TextMeshProUGUI Label(string name, Transform parent, string text)
    {
        TextMeshProUGUI label = Add<TextMeshProUGUI>(name, parent);
        label.text = text;
        return label;
    }
}
