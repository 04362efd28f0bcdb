/*
 * Single-instance registry mapping endpoints to Client objects in a static dictionary; AddClient
 * uses Dictionary.Add, so it throws if the endpoint is already registered.
 */
using System.Collections.Generic;
using System.Net;
using UnityEngine;

public class ClientManager : MonoBehaviour
{
    static ClientManager Instance;
    public static Dictionary<IPEndPoint, Client> Clients = new Dictionary<IPEndPoint, Client>();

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


    public static void AddClient(IPEndPoint endPoint, Client client)
    {
        Clients.Add(endPoint, client);
    }
}
