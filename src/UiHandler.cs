/*
 * Holds input fields for room names and, as a Photon callback receiver, prints the server's
 * message when joining a room fails; Start and Update do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
 using Photon.Pun; 
using TMPro;
using Photon.Realtime;

public class UiHandler : MonoBehaviourPunCallbacks
{
  
    public TMP_InputField createRoom;
    public TMP_InputField joinRoom;


    // Start is called before the first frame update
    void Start()
    {
        
    }

 
    
    void Update()
    {

      
        
    
    }
    public override void OnJoinRoomFailed(short returnCode, string message)
    {
        print(message);
    }
}
