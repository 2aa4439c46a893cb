/*
 * Moves the serialized player object onto another scene object's position, found either by name or
 * as a numbered child of TeleportPoints.
 */
using System;
using UnityEngine;

public class GameUtils : MonoBehaviour
{
    [SerializeField]
    GameObject player;
    /**
    * TeleportTo Object with Parameter Name
    */
    public void TpTo(string objectName)
    {
        player.transform.position = GameObject.Find(objectName).transform.position;
    }

    public void TP(int child)
    {
        player.transform.position = GameObject.Find("TeleportPoints").transform.GetChild(child).position;
    }

}
