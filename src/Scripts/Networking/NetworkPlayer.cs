/*
 * A NetworkObject subclass for players, whose LateUpdate is empty.
 */
using UnityEngine;

public class NetworkPlayer : NetworkObject
{
    private void LateUpdate()
    {
        
    }
}
