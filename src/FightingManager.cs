/*
 * Spawns each client's own fighter when the scene starts, picking the player or enemy prefab by
 * matching the local UserId.
 */
using UnityEngine;
using Photon.Pun;

public class FightingManager : MonoBehaviourPun
{
    public Transform playerSpawnPoint;
    public Transform EnemySpawnPoint;
    public static string playerUserId;
    public static string enemyUserId;
    public GameObject player;
    public GameObject enemy;
    void Start()
    {
        // Both IDs are static; Launcher sets them for the room creator and the joiner
        // respectively.
        if (PhotonNetwork.LocalPlayer.UserId == playerUserId)
        {
            PhotonNetwork.Instantiate(player.name, playerSpawnPoint.position, playerSpawnPoint.rotation);
        }
        if (PhotonNetwork.LocalPlayer.UserId == enemyUserId)
        {
            PhotonNetwork.Instantiate(enemy.name, EnemySpawnPoint.position, EnemySpawnPoint.rotation);
        }
        
    }

    void Update()
    {
        
    }
}
