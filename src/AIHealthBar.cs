/*
 * Tracks an AI unit's health across the network. OnTakeDamage broadcasts SyncDamage, so every
 * client subtracts the same amount and updates the slider. Only the owning client checks for zero
 * health; it then releases any captured ghost, lowers the Manager count and destroys the unit for
 * everyone.
 */
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;

public class AIHealthBar : MonoBehaviourPun
{
    public float Health;
    public GameObject HealthBar;
    public PhotonView pv;
    // Start is called before the first frame update
    void Start()
    {
        pv = GetComponent<PhotonView>();
    }

    // Update is called once per frame
    void Update()
    {
        if (pv.IsMine && Health <= 0){
            Die();
        }    
    }

    [PunRPC]
    private void SyncDamage(float damage){
        Health -= damage;
        HealthBar.GetComponentInChildren<Slider>().value = Health;
    }

    public void OnTakeDamage(float damage){
        // AllBuffered also replays every hit to clients that join later, so their health matches.
        pv.RPC("SyncDamage", RpcTarget.AllBuffered, damage);
    }

    private void Die(){
        if (pv.IsMine){
            if (gameObject.GetComponent<AiMovement>().ghost != null){
                StartCoroutine(gameObject.GetComponent<AiMovement>().Decapture(0.0f));
            }
            FindObjectOfType<Manager>().DecreaseCount();
            PhotonNetwork.Destroy(gameObject);
        }
    }
}
