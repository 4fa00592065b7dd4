/*
 * Drives a networked unit that is either AI-driven or possessed by a ghost. Each frame the owning
 * client runs one branch: with isAi false it reads keyboard and mouse, moves and aims the
 * Rigidbody2D and shoots, and in the AI branch it patrols, searches for a Player and attacks.
 * Other clients only lerp toward the pose received in OnPhotonSerializeView. GhostMovement.Capture
 * switches the unit to manual control and requests ownership, which OnOwnershipRequest grants, and
 * Decapture hands control back to the ghost.
 */
using System.Collections;
using Photon.Pun;
using UnityEngine;
using Pathfinding;
using Photon.Realtime;
public class AiMovement : MonoBehaviourPun, IPunObservable, IPunOwnershipCallbacks
{   

    public bool isAi = true;
    
    [SerializeField]
    private float moveSpeed = 5f;
    [SerializeField]
    private bool isGrounded = true;

    private Rigidbody2D rb;
    public PhotonView pv;
    public float bulletForce = 10f;
    public Vector3 smoothRot;
    public Material Ai;
    public Material captureMaterial;

    public SpriteRenderer sprite;

    private Vector2 movement;

    public GameObject ghost;
 
    private Vector3 move;

    public Transform firePoint;

    public GameObject BulletPrefab;

    public float radius = 10f;

    public float coolDownAttack = 1f;

    [Header("Ai Parameter")]
    public Transform[] patrolPoints;

    private int currentPatrolPointIndex;

    public GameObject player;
    
    private Vector2 mousePos;

    public Camera cam;

    public float losethreshold = 12;

    public float damage;
    // Start is called before the first frame update
    void Start()
    {
        damage = BulletPrefab.GetComponent<Bullet>().damage;
        rb = GetComponent<Rigidbody2D>();
    }

    public void setGhost(GameObject game){
       ghost = game;
    }

    void FixedUpdate()
    {   
        // Damage grows by 0.000002 per second of fixed time and is capped at 0.2. At a 0.02 s step
        // each tick adds 0.00000004, and a prefab damage above 0.2 is cut to 0.2 on the first
        // tick.
        damage += Time.fixedDeltaTime * 0.000002f;
        damage = Mathf.Clamp(damage, 0, 0.2f);
        if (!isAi && pv.IsMine){
            Debug.Log(moveSpeed);    
            rb.MovePosition(rb.position + movement * Time.fixedDeltaTime * moveSpeed);
            Vector2 lookDir = mousePos - rb.position;
            // Atan2 measures from the +x axis, so subtracting 90 makes the angle 0 when the look
            // direction points straight up: lookDir (0,1) gives 90 - 90 = 0.
            float angle = Mathf.Atan2(lookDir.y, lookDir.x) * Mathf.Rad2Deg -90f;
            rb.rotation = angle;
        }else if (isAi && pv.IsMine && player == null){
            Vector2 dist = new Vector2(patrolPoints[currentPatrolPointIndex].transform.position.x, patrolPoints[currentPatrolPointIndex].transform.position.y) - rb.position;
            float angle = Mathf.Atan2(dist.y, dist.x) * Mathf.Rad2Deg - 90f;
            rb.rotation = angle;
        }
    }


    

    void Update()
    {   
        
        if (!isAi && pv.IsMine){
            if (moveSpeed != 3){
                moveSpeed = 3; 
            }
            if (GetComponent<AIDestinationSetter>().enabled){
                GetComponent<AIDestinationSetter>().enabled = false;
            }
            
            
            
            if (coolDownAttack > 0){
                coolDownAttack -= Time.deltaTime;
            }
            movement.x = Input.GetAxisRaw("Horizontal");
            movement.y = Input.GetAxisRaw("Vertical");
            mousePos = cam.ScreenToWorldPoint(Input.mousePosition);
            // Pressing C, or health dropping below 0.3, hands control back. isAi is set at once,
            // so later frames take the AI branch, and Decapture runs after 0.1 s.
            if (Input.GetKeyDown(KeyCode.C) || GetComponent<AIHealthBar>().Health < 0.3){
                isAi = true;
                StartCoroutine(Decapture(0.1f));
            }
            if (Input.GetMouseButtonDown(0) && coolDownAttack <= 0){
                Shoot();
                coolDownAttack = 0.2f;
            }
        }
        else if (Ai && pv.IsMine){
            if (moveSpeed != 2){
                moveSpeed = 2;         
            }
            if (!GetComponent<AIDestinationSetter>().enabled){
                GetComponent<AIDestinationSetter>().enabled = true;
            }
            AiMechanics();
        }else {
            smoothMovement();
        }

    }

    void AiMechanics(){
        
        if (coolDownAttack > 0){
            coolDownAttack -= Time.deltaTime;
        }
        if (player == null){
            if (GetComponent<AIDestinationSetter>().target != null){
                GetComponent<AIDestinationSetter>().target = null;
            }
            Search();
            Patrol();
        }else {
            GetComponent<AIDestinationSetter>().target = player.transform;
            Attack();
        }

    }

    void Patrol(){
        if (pv.IsMine){
            if (Vector2.Distance(patrolPoints[currentPatrolPointIndex].transform.position, transform.position) < 0.1f){
                int previousPoint = currentPatrolPointIndex;
                // Picks a random index that differs from the point just reached, so three points
                // at index 1 yield 0 or 2. With a single point the loop is skipped and the unit
                // stays there.
                while (currentPatrolPointIndex == previousPoint && patrolPoints.Length > 1){
                    currentPatrolPointIndex = Random.Range(0, patrolPoints.Length);
                }
                if (currentPatrolPointIndex >= patrolPoints.Length){
                    currentPatrolPointIndex = 0;
                }
            }
            // The transform moves straight toward the point at moveSpeed units per second, which
            // is 2 in the AI branch.
            transform.position = Vector2.MoveTowards(transform.position, patrolPoints[currentPatrolPointIndex].transform.position, Time.deltaTime * moveSpeed);
        }
    }

    void Search(){
        // The first collider tagged Player within radius becomes the target, which AiMechanics
        // chases and attacks until Attack drops it.
        Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, radius);
        foreach(Collider2D collider in colliders){
            if (collider.tag == "Player"){
                player = collider.gameObject;
                return;
            }
        }
    }

    void Attack(){
        if (pv.IsMine){
            if (coolDownAttack <= 0){
                Shoot();
                coolDownAttack = 1;
            }
            // Beyond losethreshold, 12 by default, the target is dropped and the next frame goes
            // back to Search and Patrol.
            if (Vector2.Distance(player.transform.position, transform.position) > losethreshold){
                player = null;
            }
        }
    }

    public void Shoot(){
        if (pv.IsMine){
            // PhotonNetwork.Instantiate finds the prefab by name, so BulletPrefab must sit in a
            // Resources folder. Every bullet made here is set to hit objects tagged Player.
            GameObject bullet = PhotonNetwork.Instantiate(BulletPrefab.name, firePoint.position, firePoint.rotation);
            bullet.GetComponent<Bullet>().damage = damage;
            bullet.GetComponent<Bullet>().detectTag = "Player";
            bullet.GetComponent<Rigidbody2D>().AddForce(firePoint.right * bulletForce, ForceMode2D.Impulse);
        }
    }


    void smoothMovement(){
        // Non-owners close 10 × deltaTime of the remaining gap each frame, about a sixth at 60
        // fps.
        transform.position = Vector3.Lerp(transform.position, move, Time.deltaTime * 10);
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(smoothRot), Time.deltaTime * 10);

    }

    [PunRPC]
    void DecaptureMaterial(){
        sprite.material = Ai;
    }

    public IEnumerator Decapture(float time){
        // With time 0 nothing is yielded, so the whole body runs inside StartCoroutine and
        // finishes before AIHealthBar.Die destroys the object.
        if (time > 0) yield return new WaitForSeconds(time);
        gameObject.GetComponent<AIPath>().enabled = true;
        sprite.material = Ai;
        pv.RPC("DecaptureMaterial", RpcTarget.Others);
        // ghost is cleared last because the lines above still read it.
        ghost.GetComponent<GhostMovement>().UnHide();
        cam.GetComponent<CameraFollow>().Target = ghost.transform;
        ghost.transform.position = transform.position ;
        ghost = null;
    }

    void OnTriggerEnter2D(Collider2D other){
        if (other.tag == "Ground"){
            if (!isGrounded){
                isGrounded = true;
            }
        }
    }

    [PunRPC]
    public void MaterialChange(){
        sprite.material = captureMaterial;
    }

    public void ChangeMat(){
        sprite.material = captureMaterial;
        pv.RPC("MaterialChange", RpcTarget.Others);
    }

    private void Awake() {
        PhotonNetwork.AddCallbackTarget(this);
    }

    private void OnDestroy() {
        PhotonNetwork.RemoveCallbackTarget(this);
    }

    void IPunObservable.OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info){
        if (stream.IsWriting){
            object[] objArray = new object[]{
                    transform.position, transform.eulerAngles
            };
            stream.SendNext(objArray);
        }else {
            object[] objArray = (object[])stream.ReceiveNext();
            move = (Vector3)objArray[0];
            smoothRot = (Vector3)objArray[1];
        }
    }

    public void CallOwnership(){
        photonView.RequestOwnership();
    }

    void IPunOwnershipCallbacks.OnOwnershipRequest(PhotonView targetView, Photon.Realtime.Player requestingPlayer){
        if (targetView != photonView){
            return;
        }
        // Any ownership request for this view is granted without checks, which completes
        // CallOwnership from GhostMovement.Capture.
        photonView.TransferOwnership(requestingPlayer);
    }

    void IPunOwnershipCallbacks.OnOwnershipTransfered(PhotonView targetView, Photon.Realtime.Player previousOwner){
        if (targetView != photonView){
            return;
        }
        Debug.Log("Ownership Transferred");
    }   

    void IPunOwnershipCallbacks.OnOwnershipTransferFailed(PhotonView targetView, Photon.Realtime.Player senderOfFailedRequest){
    }
}
