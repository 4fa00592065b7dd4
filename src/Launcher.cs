/*
 * Runs the main menu and the Photon connection steps before a match. The home screen takes a
 * nickname and connects; OnConnectedToMaster then joins the default lobby, and OnJoinedLobby shows
 * the screen for creating or joining a named room. Every name needs at least three characters:
 * Update shows each confirm button only then, and the click handlers fade in a warning otherwise.
 * Creating a room marks this client as the player and joining marks it as the ghost, for Manager
 * and FightingManager to read. Once in a room, OnJoinedRoom loads scene 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using TMPro;

public class Launcher : MonoBehaviourPunCallbacks
{
    public List<GameObject> playersRecord = new List<GameObject>();

    public TMP_Text roomPress;
    public TMP_Text joinPress;
    public GameObject homeScreen;
    public GameObject connectedScreen;
    public GameObject RoomScreen;
    public GameObject JoinScreen;
    public int index;

    void Start()
    {
        // A client returning here from a match may still be connected, so the menu always starts
        // from a disconnected home screen.
        if(PhotonNetwork.IsConnected)
        {
            PhotonNetwork.Disconnect();
        }
        homeScreen.SetActive(true);
        connectedScreen.SetActive(false);
        JoinScreen.SetActive(false);
        RoomScreen.SetActive(false);
    }

    private void Update()
    {
        // The first TMP_InputField found under the active screen is the field that gets checked.
        if (JoinScreen.gameObject.activeInHierarchy)
        {
            if (JoinScreen.GetComponentInChildren<TMP_InputField>().text.Length >= 3)
            {
                joinPress.gameObject.SetActive(true);
            }
            else
            {
                joinPress.gameObject.SetActive(false);
            }
        }
        if(RoomScreen.gameObject.activeInHierarchy) {
            if (RoomScreen.GetComponentInChildren<TMP_InputField>().text.Length >= 3)
            {
                roomPress.gameObject.SetActive(true);
            }
            else
            {
                roomPress.gameObject.SetActive(false);
            }
        }
    }

    public void Quit()
    {
        Application.Quit();
    }
    public void OnClickConnet()
    {
        if (homeScreen.GetComponentInChildren<TMP_InputField>().text.Length < 3)
        {
            TextMeshProUGUI[] tmpros = homeScreen.GetComponentsInChildren<TextMeshProUGUI>();
            foreach(TextMeshProUGUI tmp in tmpros)
            {
                // The warning is found by object name. Only the first match is faded in, and if no
                // object has that name nothing is shown.
                if (tmp.name == "Warning Message")
                {
                    tmp.alpha = 1;
                    StartCoroutine(AlphaLow(tmp));
                    break;
                }
            }
        }
        else
        {
            PhotonNetwork.NickName = homeScreen.GetComponentInChildren<TMP_InputField>().text;
            PhotonNetwork.ConnectUsingSettings();
        }
    }

    public override void OnConnectedToMaster()
    {
        PhotonNetwork.JoinLobby(TypedLobby.Default);
        // With scene sync on, LoadLevel calls from the master client move the other clients in the
        // room to the same scene.
        PhotonNetwork.AutomaticallySyncScene = true;
    }

    public void CreateRoom() {
        homeScreen.SetActive(false);
        connectedScreen.SetActive(false);
        JoinScreen.SetActive(false);
        RoomScreen.SetActive(true);
    }

    public void JoinRoom() {
        homeScreen.SetActive(false);
        connectedScreen.SetActive(false);
        JoinScreen.SetActive(true);
        RoomScreen.SetActive(false);
    }

    public void HomeButton()
    {
        PhotonNetwork.Disconnect();
        homeScreen.SetActive(true);
        connectedScreen.SetActive(false);
        JoinScreen.SetActive(false);
        RoomScreen.SetActive(false);
    }

    public override void OnJoinedLobby()
    {
        homeScreen.SetActive(false);
        connectedScreen.SetActive(true);
        JoinScreen.SetActive(false);
        RoomScreen.SetActive(false);
    }

    public void OnClickBack()
    {
        homeScreen.SetActive(false);
        connectedScreen.SetActive(true);
        JoinScreen.SetActive(false);
        RoomScreen.SetActive(false);
    }

    public void RoomNameEnter()
    {
        if (RoomScreen.GetComponentInChildren<TMP_InputField>().text.Length < 3)
        {
            RoomScreen.GetComponentInChildren<TMP_InputField>().text = "";
            TextMeshProUGUI[] tmpros = RoomScreen.GetComponentsInChildren<TextMeshProUGUI>();
            foreach (TextMeshProUGUI tmp in tmpros)
            {
                if (tmp.name == "Warning Message")
                {
                    tmp.alpha = 1;
                    StartCoroutine(AlphaLow(tmp));
                    break;
                }
            }
        }
        else
        {
            // The creator plays the Circle avatar. Manager.SpawnPlayer reads these static flags
            // after the scene loads.
            Manager.playerCreated = true;
            Manager.ghostCreated = false;
            FightingManager.playerUserId = PhotonNetwork.LocalPlayer.UserId;
            // MaxPlayers 2 limits the room to the creator and one joiner. PublishUserId makes each
            // player's UserId visible to the others in the room.
            PhotonNetwork.CreateRoom(RoomScreen.GetComponentInChildren<TMP_InputField>().text, new RoomOptions() { MaxPlayers = 2, PublishUserId = true});
        }
    }

    public void JoinRoomNameEnter()
    {
        if (JoinScreen.GetComponentInChildren<TMP_InputField>().text.Length < 3)
        {
            JoinScreen.GetComponentInChildren<TMP_InputField>().text = "";
            TextMeshProUGUI[] tmpros = JoinScreen.GetComponentsInChildren<TextMeshProUGUI>();
            foreach (TextMeshProUGUI tmp in tmpros)
            {
                if (tmp.name == "Warning Message")
                {
                    tmp.alpha = 1;
                    StartCoroutine(AlphaLow(tmp));
                    break;
                }
            }
        }
        else
        {
            // The joiner becomes the ghost, the opposite of the creator's flags.
            Manager.playerCreated = false;
            Manager.ghostCreated = true;
            FightingManager.enemyUserId = PhotonNetwork.LocalPlayer.UserId;
            PhotonNetwork.JoinRoom(JoinScreen.GetComponentInChildren<TMP_InputField>().text);
        }
    }

    IEnumerator AlphaLow(TextMeshProUGUI text)
    {
        // Lowers alpha by 0.01 every 0.05 seconds; from 1 this takes 100 steps, about five
        // seconds.
        while (text.alpha > 0)
        {
            text.alpha -= 0.01f;
            yield return new WaitForSeconds(.05f);
        }


    }

    public override void OnJoinedRoom()
    {

        // Called after both CreateRoom and JoinRoom, so the creator and the joiner each load scene
        // 1.
        PhotonNetwork.LoadLevel(1);
    }
}
