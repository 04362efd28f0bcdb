/*
 * One row of the room list; JoinRoom spawns a Client, which starts listening and connecting to the
 * stored Connection, then opens the room view under the row's name.
 */
using TMPro;
using UnityEngine;

public class LobbyEntry : MonoBehaviour
{
    public GameObject clientPrefab;
    [Space]
    public TextMeshProUGUI roomNameText;
    private Connection connection;

    public void Init(string roomName, Connection connection)
    {
        this.roomNameText.text = roomName;
        this.connection = connection;
    }

    public void JoinRoom()
    {
        //Join the room!
        Instantiate(clientPrefab).GetComponent<Client>().Init(connection);
        Lobby.EnterLobbyRoom(roomNameText.text);
    }
}
