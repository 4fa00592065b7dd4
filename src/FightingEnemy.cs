/*
 * Player-driven fighter. The owning client sets velocity from keyboard input, fires an Attack
 * animation trigger on all clients on mouse click, and picks animation and facing from the current
 * direction. Other clients lerp toward the position sent through OnPhotonSerializeView.
 */
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.UI;

public class FightingEnemy : MonoBehaviourPun, IPunObservable
{
   public Animator anim;

   [SerializeField]
   private float attackCoolDown = 1;

   public bool isMovable = true;
   public float moveSpeed;
   public Rigidbody2D rb;

   private float dirX;

   private float dirY;

   public PhotonView pv;

   private Vector3 move;

   public Photon.Realtime.Player transferPV;


    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {   
    if (pv.IsMine){

        if (isMovable){
            dirX = Input.GetAxisRaw("Horizontal");
            dirY = Input.GetAxisRaw("Vertical");
        }
        // While isMovable is false, dirX and dirY keep the zeros set by the attack, so the body
        // stands still until trueMovable is called.
        rb.velocity = new Vector2(dirX * moveSpeed, dirY * moveSpeed);
        if (attackCoolDown > 0){
            attackCoolDown -= Time.deltaTime;
        }

        if (Input.GetMouseButtonDown(0) && attackCoolDown <= 0){
            dirX = 0;
            dirY = 0;
            isMovable = false;
            // RpcTarget.All also runs the trigger locally, so the attacker and the remote copies
            // animate together. The next attack is allowed after one second.
            pv.RPC("SyncAttackTrigger", RpcTarget.All);
            attackCoolDown = 1;
        }

        UpdateAnimStates();
    }else {
        smoothMovement();
    }
    }

    [PunRPC]
    void SyncAttackTrigger(){
        anim.SetTrigger("Attack");
    }

    public void smoothMovement(){
        transform.position = Vector3.Lerp(transform.position, move, Time.deltaTime * 10);
    }

    public void trueMovable(){
        isMovable = true;
    }

    private void UpdateAnimStates(){
        if (dirY != 0f){
            anim.SetBool("Running", true);
        }

        if (dirX > 0f){
            anim.SetBool("Running", true);
            // This compares the quaternion's y component, not an angle in degrees; a 180 degree
            // turn about y flips the facing.
            if (transform.rotation.y == -1){
                transform.Rotate(new Vector3(0, -180,0));
            }
        }

        if (dirX < 0f){
            anim.SetBool("Running", true);
            if (transform.rotation.y != -1){
                transform.Rotate(new Vector3(0, 180,0));
            }
        }

        if (dirX == 0 && dirY == 0){
            anim.SetBool("Running", false);
        }
    }

    void IPunObservable.OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info){
        if (stream.IsReading){
            move = (Vector3)stream.ReceiveNext();
        }else {
            stream.SendNext(this.transform.position);
        }
    }
}
