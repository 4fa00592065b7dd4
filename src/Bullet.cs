/*
 * Networked projectile that expires after time seconds or on hitting an object whose tag matches
 * detectTag. Hits on AI go through AIHealthBar and hits on Player through PlayerHealth. The owning
 * client then removes the bullet on every client with a buffered RPC.
 */
using System.Collections;
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;

public class Bullet : MonoBehaviourPun
{   
    public PhotonView pv;
    public string detectTag;
    public float time = 5; 
    
    public float damage;

    public bool isHit;

    public GameObject player;
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(Destroy());
    }

    [PunRPC]
    private void DestroyGameObject(){
        Destroy(gameObject);
    }

    IEnumerator Destroy(){
        yield return new WaitForSeconds(time);
        if (pv.IsMine){
            // AllBuffered means clients that join later also destroy their copy.
            pv.RPC("DestroyGameObject", RpcTarget.AllBuffered);
        }
    }

    void Update()
    {
        
    }

    private void OnTriggerEnter2D(Collider2D other) {
        if (other.tag == detectTag){
            if (other.tag == "AI"){
                other.GetComponent<AIHealthBar>().OnTakeDamage(damage);
                isHit = true;
                // Without a player reference an AI hit still deals damage, but no experience is
                // awarded and the bullet stays until its timer runs out.
                if (player == null){
                    return;
                }
                player.GetComponent<Attack>().ExpIncrease();
                StopCoroutine(Destroy());
                if (pv.IsMine){
                    pv.RPC("DestroyGameObject", RpcTarget.AllBuffered);
                }
            }else if (other.tag == "Player"){
                isHit = true;
                if (other.gameObject == null){
                    return;
                }
                other.GetComponent<PlayerHealth>().OnTakeDamage(damage);
                StopCoroutine(Destroy());
                if (pv.IsMine){
                    pv.RPC("DestroyGameObject", RpcTarget.AllBuffered);
                }
            }
            
            }
        }
    }
