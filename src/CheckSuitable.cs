using Photon.Pun;
using UnityEngine;

public class CheckSuitable : MonoBehaviourPun
{
    public bool found;
    public Transform target;
    public Vector2 size;

    public PhotonView pv;
    // Start is called before the first frame update
    void Start()
    {
        if (pv.IsMine){
            target = transform;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Owner only. found is set on the first AI in the box and is never reset here.
        if (pv.IsMine){
            Collider2D[] collides = Physics2D.OverlapBoxAll(target.position, size, 0);
            foreach (Collider2D collide in collides){
                if (collide.gameObject.tag == "AI"){
                    found = true;
                    return;
                }
            }
        }
    }
}
