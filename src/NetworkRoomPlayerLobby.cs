/*
 * Declares a networked behaviour that has no members.
 */
using Mirror;
using UnityEngine;

public class NetworkRoomPlayerLobby : NetworkBehaviour
{
}
