/*
 * Moves a networked fighter with the axis keys and plays its attack animation on every client. The
 * owning client sets the Rigidbody velocity from input, triggers the attack through an RPC, and
 * freezes input until trueMovable is called from outside this class. Other clients ease the object
 * toward the position received in OnPhotonSerializeView.
 */
using UnityEngine;
using Photon.Pun;

public class FightingPlayer : MonoBehaviourPun, IPunObservable
{
    public bool isMovable = true;
    public Animator anim;
    public float moveSpeed;
    public Rigidbody2D rb;
    private float dirX;
    private float dirY;
    public PhotonView pv;
    private Vector3 move;
    [SerializeField]
    private float attackCoolDown = 1f;
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
         
        if (pv.IsMine)
        {
            if(isMovable)
            {
                dirX = Input.GetAxisRaw("Horizontal");
                dirY = Input.GetAxisRaw("Vertical");
            }

            // Velocity is set every frame, even while input is frozen. dirX and dirY are zeroed on
            // attack, so the fighter stops instead of keeping its last direction.
            rb.velocity = new Vector2(dirX * moveSpeed, dirY * moveSpeed);

            if(attackCoolDown > 0)
            {
                attackCoolDown -= Time.deltaTime;
            }

            if (Input.GetMouseButtonDown(0)  && attackCoolDown <= 0f)
            {
                dirX = 0;
                dirY = 0;
                isMovable = false;
                // RpcTarget.All includes this client, so the owner plays the attack through the
                // same RPC as everyone else.
                pv.RPC("SyncAttackTrigger", RpcTarget.All);
                attackCoolDown = 1f;
                 
            }

            UpdateAnimStates();
        }
        else 
        {
            smoothMovement();
        }
    }

    [PunRPC]
    void SyncAttackTrigger()
    {
        anim.SetTrigger("Attack");
    }

    public void smoothMovement()
    {
        // Covers a fixed fraction of the remaining distance each frame; at 60 fps that factor is
        // about 0.17.
        transform.position = Vector3.Lerp(transform.position, move, Time.deltaTime * 10);
    }

    public void trueMovable()
    {
        isMovable = true;
    }

    private void UpdateAnimStates()
    {

        // transform.rotation.y is the quaternion component: 0 when facing right and nonzero after
        // the 180-degree turn. Each branch below therefore rotates only when the facing has to
        // change.
        if(dirY != 0f)
        {
            anim.SetBool("Running", true);
        }

        if (dirX > 0f)
        {
            anim.SetBool("Running", true);
            if(transform.rotation.y != 0)
            {
                transform.Rotate(new Vector3(0, 180, 0));
            }
        }

        if (dirX < 0f)
        {
            anim.SetBool("Running", true);
            if (transform.rotation.y == 0)
            {
                transform.Rotate(new Vector3(0, -180, 0));
            }
        }
        
        if(dirX == 0 && dirY == 0)
        {
            anim.SetBool("Running", false);

        }
    }

    void IPunObservable.OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.IsWriting)
        {
            // Only the position is written. Remote copies get the attack animation from the RPC,
            // not from this stream.
            stream.SendNext(transform.position);
        }
        else
        {
            move = (Vector3)stream.ReceiveNext();
        }
    }
}
