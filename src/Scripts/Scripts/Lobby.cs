/*
 * Drives the lobby menu: lists rooms fetched from the lobby web service, creates a room and starts
 * a Server for it, and switches to the room view that shows who has joined. Other scripts reach
 * the room view and the local player name through static members that go through Instance. Room
 * listing runs as one coroutine at a time, restarted by RefreshLobbyList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Lobby : MonoBehaviour
{
    const string GET_URL = "http://lobby.example/GetLobbyEntries.php";
    const string SET_URL = "http://lobby.example/SetLobbyEntries.php";
    static Lobby Instance;

    public InputField input_roomName;
    [Space]
    public Transform lobbyContent; 
    public LobbyEntry lobbyEntryPrefab;

    public InputField input_playerName;

    [Space]
    public LobbyRoom lobbyRoom;
    public TextMeshProUGUI lobbyRoomName;

    [Space]
    public GameObject serverPrefab;

    public static LobbyRoom LobbyRoom => Instance.lobbyRoom;
    Coroutine loading;

    private void Awake()
    {
        if (!Instance)
        {
            Instance = this;
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    private void OnEnable()
    {
        RefreshLobbyList();
    }

    public void CreateRoom()
    {
        //Check if name is valid
        if (input_roomName.text.Length < 1)
        {
            return;
        }
        // The Server is created only after the listing is accepted; the room name is read from the
        // field again when the callback runs.
        StartCoroutine( NetworkManager.IECreateRoom(input_roomName.text, () =>
        {
            Instantiate(serverPrefab).GetComponent<Server>().Init();
            EnterLobbyRoom(input_roomName.text);
        }));
    }

    public static void RefreshLobbyList()
    {
        Debug.Log("Refresh lobby");
        foreach (Transform entry in Instance.lobbyContent)
        {
            Destroy(entry.gameObject);
        }
        // Stops a load still in flight so two loads cannot both fill the freshly cleared list.
        if (Instance.loading != null) Instance.StopCoroutine(Instance.loading);
        Instance.loading = Instance.StartCoroutine(Instance.LoadLobbyEntries());
    }

    IEnumerator LoadLobbyEntries()
    {
        string result = "";

        yield return StartCoroutine(GetDatabaseData("lobbyname, ip, lan, port", "HorrorLobby", (ctx) =>
        {
            result = ctx;
        }));
        List<string> lobbies = new List<string>(result.Split(new[] { "<|>" }, System.StringSplitOptions.RemoveEmptyEntries));
        for (int i = 0; i < lobbies.Count; i++)
        {
            string[] columns = lobbies[i].Split(new[] { "<:>" }, System.StringSplitOptions.RemoveEmptyEntries);
            Instantiate(lobbyEntryPrefab, lobbyContent).Init(columns[0], new Connection(IPAddress.Parse(columns[1]), IPAddress.Parse(columns[2]), int.Parse(columns[3])));
        }
    }

    IEnumerator GetDatabaseData(string selection, string table, Action<string> action)
    {
        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("sel", selection));
        formData.Add(new MultipartFormDataSection("table", table));

        UnityWebRequest uwr = UnityWebRequest.Post(GET_URL, formData);

        yield return uwr.SendWebRequest();

        if (uwr.isNetworkError || uwr.isHttpError)
        {
            Debug.Log(uwr.error);
        }
        else
        {
            // A body of '0' means no rows, so the callback is not called.
            if (uwr.downloadHandler.text == "0")
            {
                Debug.Log("[ERROR] 0 results.");
                yield break;
            }
            else
            {
                action.Invoke(uwr.downloadHandler.text);
            }
        }
    }

    public static void EnterLobbyRoom(string lobbyRoomName)
    {
        Instance.lobbyRoom.gameObject.SetActive(true);

        foreach (Transform child in Instance.lobbyRoom.scrollContent)
        {
            Destroy(child.gameObject);
        }

        Instance.lobbyRoomName.text = lobbyRoomName;
        // The local player's row is added by name only, without an id, so RemovePlayer never
        // touches it.
        Instance.lobbyRoom.AddPlayer(GetPlayerName());
    }

    public static string GetPlayerName()
    {
        // Falls back to a fixed default name when the field is empty.
        if (!string.IsNullOrEmpty(Instance.input_playerName.text))
        {
            return Instance.input_playerName.text;
        }
        return "Peter";
    }
}
