/*
 * The room view's player list: rows for remote players are keyed by network id so leave messages
 * can remove them, and ExitLobbyRoom hides the view and closes whichever network handler is
 * running.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LobbyRoom : MonoBehaviour
{
    public LobbyPlayer lobbyPlayerPrefab;
    public Transform scrollContent;
    Dictionary<int, LobbyPlayer> lobbyPlayers;

    private void Awake()
    {
        lobbyPlayers = new Dictionary<int, LobbyPlayer>();
    }

    public void AddPlayer(Player player)
    {
        LobbyPlayer lobbyPlayer = Instantiate(lobbyPlayerPrefab, scrollContent).GetComponent<LobbyPlayer>();
        lobbyPlayer.Init(player.name);
        // Dictionary.Add throws if this id already has a row.
        lobbyPlayers.Add(player.id, lobbyPlayer);
    }
    public void AddPlayer(string myName)
    {
        LobbyPlayer lobbyPlayer = Instantiate(lobbyPlayerPrefab, scrollContent).GetComponent<LobbyPlayer>();
        lobbyPlayer.Init(myName);
    }

    public void ExitLobbyRoom()
    {
        gameObject.SetActive(false);
        // Only the id map is cleared here; the row objects stay under scrollContent until
        // EnterLobbyRoom destroys them.
        lobbyPlayers.Clear();
        if (NetworkHandler.IsServer)
        {
            Server.Close();
        }
        else
        {
            Client.Close();
        }

        Lobby.RefreshLobbyList();
    }

    public void RemovePlayer(int id)
    {
        // The indexer throws for an id with no row.
        LobbyPlayer lobbyPlayer = lobbyPlayers[id];
        lobbyPlayers.Remove(id);
        Destroy(lobbyPlayer.gameObject);
    }
}
