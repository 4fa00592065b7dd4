using UnityEngine;
using Photon.Pun;
using UnityEngine.SceneManagement;

public class GoBackToHome : MonoBehaviourPun
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void LoadNew(){
        // Loads scene build index 0 through PhotonNetwork.LoadLevel.
        PhotonNetwork.LoadLevel(0);
    }
}
