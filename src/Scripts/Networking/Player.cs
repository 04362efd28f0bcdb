/*
 * Plain record of a player's name and the network id the server assigned: 100 for the host, 101
 * upward for clients.
 */
using UnityEngine;

public class Player
{
    public string name;
    public int id;

    public Player(string name, int id)
    {
        this.name = name;
        this.id = id;
    }
}
