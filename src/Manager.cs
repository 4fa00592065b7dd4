/*
 * Controls the shared pre-match scene. Start counts the AiMovement objects and broadcasts that
 * count, spawns this client's avatar, and fills the player list. The room creator gets the Circle
 * player and the joiner gets the ghost, as Launcher set. Buffered RPCs keep the joined-player
 * count, the AI count and the scene-camera state the same on clients that arrive later. On the
 * client where pv.IsMine is true, two joined players enable the start button, and an AI count of
 * zero loads scene 2.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Manager : MonoBehaviourPunCallbacks
{
    public GameObject playerPrefabUI;
    public Transform playerListContent;
    public static bool ghostCreated;
    public static bool playerCreated;
    public Transform ghostSpawnPoint;
    public Transform playerSpawnPoint;
    public int AiCount;
    public PhotonView pv;
    public Camera ghostCamera;
    public Camera playerCamera;
    public int Count;
    public Button startGame;
    public Camera sceneCamera;
    public TMP_Text roomName;
    public TMP_Text playersJoined;
    public TMP_Text text;
    public GameObject MiniMap;
    public Camera miniMapCam;
    public GameObject player;
    public GameObject ManagerCanavas;
    public TMP_Text managerAICount;
    // Start is called before the first frame update
    void Start()
    {
        AiCount = FindObjectsByType<AiMovement>(FindObjectsSortMode.None).Length;
        pv.RPC("SetCount", RpcTarget.AllBuffered, AiCount);
        SpawnPlayer();
        PhotonNetwork.AutomaticallySyncScene = true;
        // Start lists players already in the room through the same handler that later adds new
        // arrivals. The index is the player's position in PhotonNetwork.PlayerList.
        foreach (Photon.Realtime.Player p in PhotonNetwork.PlayerList) OnPlayerEnteredRoom(p);
    }

    public override void OnPlayerEnteredRoom(Photon.Realtime.Player newPlayer)
    {
        Instantiate(playerPrefabUI, playerListContent).GetComponent<PlayerListItem>().Setup(newPlayer, System.Array.IndexOf(PhotonNetwork.PlayerList, newPlayer));
    }

    [PunRPC]
     private void SetCount(int count)
    {
        managerAICount.text = count.ToString();
        AiCount = count;
    }

    [PunRPC]
    public void enableAICounter()
    {
        ManagerCanavas.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        // Set every frame, so it overrides the Confined lock that Player.Start applies.
        Cursor.lockState = CursorLockMode.None;
        if (!pv.IsMine)
        {
            startGame.gameObject.SetActive(false);
            text.gameObject.SetActive(false);
        }

        // Once Cameraoff has turned the scene camera off, the AI counter canvas is shown on all
        // clients. The canvas check stops further RPCs once the canvas is active on this client.
        if(!sceneCamera.isActiveAndEnabled && !ManagerCanavas.activeInHierarchy)
        {
            pv.RPC("enableAICounter", RpcTarget.AllBuffered);
        }
            if (pv.IsMine)
        {
            if (Count == 2)
            {
                startGame.interactable = true;
            }
            if (AiCount == 0)
            {
                // Setting -1 makes this branch run once instead of calling LoadLevel every frame.
                // If no AiMovement existed at Start, scene 2 loads on the first frame.
                AiCount = -1;
                PhotonNetwork.LoadLevel(2);
            }

        }
    }
    public void DecreaseCount()
    {
        // The pre-decrement sends the new value: 5 becomes 4, and every client shows 4.
        pv.RPC("SetCount", RpcTarget.AllBuffered, --AiCount);
    }

    [PunRPC]
    public void IncreaseCount()
    {
        Count++;
        playersJoined.text = Count.ToString();
    }
    public void SpawnPlayer()
    {
        // The Launcher room handlers set the two flags to opposite values, so one branch runs. If
        // the flags are equal, nothing spawns.
        if (ghostCreated && playerCreated == false)
        {
            GameObject ghost = PhotonNetwork.Instantiate("Ghost1", ghostSpawnPoint.position, Quaternion.identity);
            ghost.GetComponent<GhostMovement>().cam = ghostCamera;
            ghost.GetComponent<GhostMovement>().sceneCamera = sceneCamera;
            ghostCamera.GetComponent<CameraFollow>().Target = ghost.transform;
            playerCamera.gameObject.SetActive(false);
            roomName.text = PhotonNetwork.CurrentRoom.Name;
            pv.RPC("IncreaseCount", RpcTarget.AllBuffered);
        }
        if (playerCreated && !ghostCreated)
        {
            player = PhotonNetwork.Instantiate("Circle", playerSpawnPoint.position, Quaternion.identity);
            // These fields are set right after Instantiate returns, before Player.Start runs.
            // Player.Start reads cam, miniMap and miniMapCamera.
            player.GetComponent<Player>().cam = playerCamera;
            player.GetComponent<Player>().SceneCam = sceneCamera;
            player.GetComponent<Player>().miniMap = MiniMap;
            player.GetComponent<Player>().miniMapCamera = miniMapCam;
            playerCamera.GetComponent<CameraFollow>().Target = player.transform;
            ghostCamera.gameObject.SetActive(false);
            roomName.text = PhotonNetwork.CurrentRoom.Name;
            pv.RPC("IncreaseCount", RpcTarget.AllBuffered);
        }
    }

    [PunRPC]
    public void Cameraoff()
    {
        sceneCamera.gameObject.SetActive(false);
    }

    public void ResetTimeScale()
    {
        // Turns the scene camera off on every client, including later joiners. This lets Player
        // movement begin and triggers the AI counter check in Update.
        pv.RPC("Cameraoff", RpcTarget.AllBuffered);
    }

    public void PressHome()
    {
        // Sent before disconnecting, so the other client lowers its joined-player count.
        pv.RPC("decreaseCount", RpcTarget.AllBuffered);
        PhotonNetwork.Disconnect();
        PhotonNetwork.AutomaticallySyncScene = false;
        PhotonNetwork.LoadLevel(0);
        
    }

    [PunRPC]
    public void decreaseCount()
    {
        Count--;
        playersJoined.text = Count.ToString();
    }
}
