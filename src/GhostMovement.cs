/*
 * Controls the ghost avatar. The owning client moves it with the keyboard, watches a 2 by 2 box
 * for objects tagged AI, and captures the found unit when C is pressed. Capture hands the camera
 * and control to that unit's AiMovement, requests its ownership and hides the ghost on all
 * clients. AiMovement.Decapture later calls UnHide to bring the ghost back. Remote copies follow
 * the position sent through OnPhotonSerializeView.
 */
using System.Collections;
using Photon.Pun;
using UnityEngine;
using Pathfinding;

public class GhostMovement : MonoBehaviourPun, IPunObservable
{
    public float speed = 5f;
    public PhotonView pv;

    public SpriteRenderer spriteRenderer;

    public GameObject AiFound;

    public Material mat;

    public Vector3 smoothMove;

    public Camera cam;

    public Camera sceneCamera;
    // Start is called before the first frame update
    void Start()
    {
        Cursor.lockState = CursorLockMode.Locked;
        pv = GetComponent<PhotonView>();
        if (pv.IsMine){
            spriteRenderer = GetComponent<SpriteRenderer>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The owner ignores input while the scene camera is active.
        if (pv.IsMine && sceneCamera.isActiveAndEnabled){
            return;
        }
        if (pv.IsMine){
                float _x = Input.GetAxisRaw("Horizontal");
                float _y = Input.GetAxisRaw("Vertical");
                transform.Translate(_x * speed * Time.deltaTime, _y * speed * Time.deltaTime, 0);

            if (Input.GetKeyDown(KeyCode.C) && AiFound != null){
                StartCoroutine(Capture());
            }

            // CheckAi also refreshes AiFound, so C acts on the unit found on an earlier frame.
            if (!CheckAi() && AiFound != null){
                AiFound = null;
            }
        }else {
            SmoothMovement();
        }
    }

    [PunRPC]
    void HideGhost(){
        gameObject.SetActive(false);
    }
    
    void SmoothMovement(){
        transform.position = Vector3.Lerp(transform.position, smoothMove, Time.deltaTime * 10);
    }

    bool CheckAi(){
        bool found = false;
        Collider2D[] cols = Physics2D.OverlapBoxAll(transform.position, new Vector2(2,2), 0);
        foreach (Collider2D col in cols){
            if (col.tag == "AI"){
                found = true;
                // With several AI in the box, the last one in the collider array wins.
                AiFound = col.gameObject;
            }
        }

        return found;
    }

    IEnumerator Capture(){
        AiMovement aiMove = AiFound.GetComponent<AiMovement>();
        // The unit is read before the 0.5 s wait, so the capture applies to it even if the ghost
        // moves away in the meantime.
        yield return new WaitForSeconds(0.5f); 
        aiMove.gameObject.GetComponent<AIPath>().enabled = false;
        aiMove.cam = cam;
        aiMove.cam.GetComponent<CameraFollow>().Target = aiMove.gameObject.transform;
        aiMove.isAi = false;
        aiMove.ChangeMat();
        aiMove.setGhost(this.gameObject);
        aiMove.CallOwnership();
        pv.RPC("HideGhost", RpcTarget.All);
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info){
        if (stream.IsWriting){
            stream.SendNext(transform.position);
        }
        else {
            smoothMove = (Vector3)stream.ReceiveNext();
        }
    }

    [PunRPC]
    void UnHideGhost(){
        gameObject.SetActive(true);
        gameObject.transform.position = smoothMove;
    }

    public void UnHide(){
        gameObject.SetActive(true);
        pv.RPC("UnHideGhost", RpcTarget.Others);
    }
}
