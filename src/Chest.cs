/*
 * When the local client's player enters the trigger, the pickup adds a tenth of current health and
 * 5 ammo, hides its sprite on all clients and plays its animation. It then starts a cooldown,
 * after which the sprite reappears everywhere.
 */
using System.Collections;
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;

public class Chest : MonoBehaviourPun
{
    public float cooldownTime = 30;
    bool isCooldown;

    public SpriteRenderer sprite;

    public Animator anim;

    private PhotonView pv;
    // Start is called before the first frame update
    void Start()
    {
        pv = GetComponent<PhotonView>();
    }


    private void OnTriggerEnter2D(Collider2D collision) {
        if (collision.tag == "Player" && collision.gameObject.GetComponent<PhotonView>().IsMine && !isCooldown){
                collision.gameObject.GetComponent<PlayerHealth>().AddHealth(collision.gameObject.GetComponent<PlayerHealth>().Health * 0.1f);
                collision.gameObject.GetComponent<Attack>().AddAmmo(5);
            photonView.RPC("syncColor", RpcTarget.All, 0f);
                isCooldown = true;
                anim.SetTrigger("Play");
                StartCoroutine(Cooldown());
                
        }
    }

    [PunRPC]
    public void syncColor(float val){
        // The alpha doubles as the cooldown flag: 0 hides the chest and blocks pickups, and 1
        // shows it and allows them again.
        isCooldown = val != 1;
        sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, val);
    }


    public IEnumerator Cooldown(){
        yield return new WaitForSeconds(cooldownTime);
        // Only the client that opened the chest runs this coroutine; the RPC below restores the
        // other clients.
        isCooldown = false;
        sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1);
        photonView.RPC("syncColor", RpcTarget.All, 1f);

    }
}
