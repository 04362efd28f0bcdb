/*
 * Single-instance holder of the local player's network id. Init and NetworkID both go through
 * Instance, so the object must have woken first.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    static PlayerController Instance;
    private int networkID;
    public static int NetworkID => Instance.networkID;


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

    public static void Init(int id)
    {
        Instance.networkID = id;
    }
}
