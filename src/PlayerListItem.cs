/*
 * Shows one room player in a list: Setup stores the player, shows its nickname and labels index 0
 * as hero and any other index as ghost. The entry destroys itself when that player leaves or this
 * client leaves the room.
 */
using UnityEngine;
using TMPro;
using Photon.Pun;
using Photon.Realtime;

public class PlayerListItem : MonoBehaviourPunCallbacks
{
    public TMP_Text text;
    public TMP_Text PlayerType;
    
    
    public Photon.Realtime.Player player;
    public void Setup(Photon.Realtime.Player _player, int i)
    {
        player = _player;
        text.text = player.NickName;


       
        

        if (i == 0)
        {
            PlayerType.text = "H E R O";
        }
        else
        {
            PlayerType.text = "G H O S T";
        }
    }

    public override void OnPlayerLeftRoom(Photon.Realtime.Player otherPlayer)
    {
        if (player == otherPlayer)
        {
            Destroy(gameObject);
        }
          
    }

    public override void OnLeftRoom()
    {
        Destroy(gameObject);
    }



}
