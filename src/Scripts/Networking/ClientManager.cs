using System.Collections.Generic;
using System.Net;
using UnityEngine;

public class ClientManager : MonoBehaviour
{
    static ClientManager Instance;
    public static Dictionary<IPEndPoint, Client> Clients;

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
        
        
    }
}
