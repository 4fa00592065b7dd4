/*
 * On start, only a room-owned view pushes its body with an impulse of (0.2, 1) × 10, that is (2,
 * 10). Every collision spawns the vfx at each contact point and removes it after 5 seconds.
 */
using Photon.Pun;
using UnityEngine;

public class addForce : MonoBehaviourPun
{
    private Rigidbody2D rb;
    public GameObject vfx;
    public PhotonView pv;

    public bool called;
    // Start is called before the first frame update
    void Start()
    {
        pv = GetComponent<PhotonView>();
        rb = GetComponent<Rigidbody2D>();
        if (pv.IsRoomView && !called)
        {
            called = true;
            float spaceForce = 10f;
            rb.AddForce(new Vector2(0.2f,1) * spaceForce, ForceMode2D.Impulse);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        foreach (ContactPoint2D contact in other.contacts)
        {
            Destroy(Instantiate(vfx,contact.point, Quaternion.identity),5);
        }
    }
}
