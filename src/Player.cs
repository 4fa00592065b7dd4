/*
 * A top-down player avatar synced over Photon. The owning client reads axis and mouse input in
 * Update, then in FixedUpdate moves the Rigidbody2D and turns it to face the cursor. Other clients
 * smooth toward the position and rotation received in OnPhotonSerializeView. While the scene
 * camera is enabled the owner cannot move; once it is off, the minimap and its camera are switched
 * on. Start wires the Attack component and both follow cameras to this object.
 */
using UnityEngine;
using Photon.Pun;
using UnityEngine.UI;

public class Player : MonoBehaviourPun, IPunObservable
{
    public PhotonView pv;
    public Vector3 smoothMove;
    public Vector3 smoothRot;
    public GameObject miniMap;
    public Camera miniMapCamera;
    public Rigidbody2D rb;
    public Camera cam;
    private Vector2 mousePos;
    private Vector2 movement;
    [SerializeField]
    private float moveSpeed = 11;
    public bool isMovable = true;
    public Camera SceneCam;
    public HorizontalLayoutGroup[] horizontal;
    // Start is called before the first frame update
    void Start()
    {
        Cursor.lockState = CursorLockMode.Confined;
        PhotonNetwork.AutomaticallySyncScene = true;
        if (pv.IsMine)
        {
            pv.RPC("PlayEvery", RpcTarget.All);
            // PlayEvery below does the same on every client, so each client's Manager.player
            // refers to this avatar.
            FindObjectOfType<Manager>().player = this.gameObject;
            GetComponent<Attack>().miniMap = miniMap;
            GetComponent<Attack>().miniMapCamera = miniMapCamera;
            cam.GetComponent<CameraFollow>().Target = this.transform;
            miniMapCamera.GetComponent<CameraFollow>().Target = this.transform;
        }
    }

    [PunRPC]
    public void PlayEvery()
    {
        FindAnyObjectByType<Manager>().player = this.gameObject;
    }

    // Update is called once per frame
    void Update()
    {
        if(pv.IsMine && SceneCam.isActiveAndEnabled)
        {
            // The early return skips input reading and the minimap setup while the scene camera is
            // up.
            isMovable = false;
            return;
        }
        else if(pv.IsMine && !isMovable)
        {
            isMovable = true;
        }

        if(isMovable && pv.IsMine &&!miniMap.activeInHierarchy)
        {
            miniMapCamera.gameObject.SetActive(true);
            miniMap.SetActive(true);
        }
        if (pv.IsMine)
        {
            if(miniMapCamera.GetComponent<CameraFollow>().Target == this.transform)
            {
                // When the minimap camera follows the player again, this resets the colour that
                // MachineDetector blinks red.
                miniMap.GetComponentInChildren<RawImage>().color = Color.white;
            }
            movement.x = Input.GetAxisRaw("Horizontal");
            movement.y = Input.GetAxisRaw("Vertical");

            mousePos = cam.ScreenToWorldPoint(Input.mousePosition);
        }
        else
        {
            SmoothMovement();
        }
        
    }

    private void FixedUpdate()
    {
        if (pv.IsMine)
        {
            rb.MovePosition(rb.position + movement * Time.fixedDeltaTime * moveSpeed);

            Vector2 lookDir = mousePos - rb.position;
            // The -90 offset points the transform's up axis at the cursor. For a cursor directly
            // to the right, atan2 gives 0 and the rotation becomes -90 degrees.
            float angle = Mathf.Atan2(lookDir.y, lookDir.x) * Mathf.Rad2Deg - 90f;
            rb.rotation = angle;
        }
    }

    private void SmoothMovement()
    {
        transform.position = Vector3.Lerp(transform.position, smoothMove, Time.deltaTime * 10);
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(smoothRot), Time.deltaTime * 10);
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.IsWriting)
        {
            // Position and Euler angles are sent as one object array and read back in the same
            // order below.
            object[] objArray = new object[] { transform.position, transform.eulerAngles };
            stream.SendNext(objArray);
        }
        else
        {
            object[] objArray = (object[])stream.ReceiveNext();
            smoothMove = (Vector3)objArray[0];
            smoothRot = (Vector3)objArray[1];
        }
    }
}
