/*
 * Declares an empty class that has no members or behaviour.
 */
using Mirror;
using UnityEngine;

public class NetworkBehavior { }
