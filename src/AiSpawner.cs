using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;

/// <summary>
/// Spawns one networked AI per spawn point.
/// </summary>
public class AiSpawner : MonoBehaviourPun
{   
    public GameObject Ai;

    public List<Transform> spawnPoints = new List<Transform>();

    // Start is called before the first frame update
    void Start()
    {
        // Only the owner spawns, so each point gets one AI rather than one per client.
        if (photonView.IsMine){
            SpawnAi();
        }
    }

    void SpawnAi(){
        if (photonView.IsMine){
            foreach(Transform spawnPoint in spawnPoints){
                PhotonNetwork.Instantiate(Ai.name,spawnPoint.position, Quaternion.identity);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
