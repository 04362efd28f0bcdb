/*
 * A scene object with a network ID whose position can be set from received data.
 */
using UnityEngine;

public class NetworkObject : MonoBehaviour
{
    public int ID;

    public void SetPosition(Vector3 position)
    {
        this.transform.position = position;
    }
}
