/*
 * Keeps a networked health value that is shown on a slider on every client. All changes go through
 * buffered RPCs, so every copy, including those of later joiners, applies the same steps. The
 * owner regenerates health while it is below 0.5, and at zero or less it loads scene 3 and
 * destroys its object.
 */
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;
using TMPro;

public class PlayerHealth : MonoBehaviourPun
{
    public float Health;
    public GameObject HealthBar;
    public PhotonView pv;
    public TMP_Text Name;
    public float regenSpeed;
    // Start is called before the first frame update
    void Start()
    {
        pv = GetComponent<PhotonView>();
        if (pv.IsMine)
        {
            Name.text = PhotonNetwork.NickName;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (pv.IsMine && Health <= 0)
        {
            Die();
        }
        else if (pv.IsMine && Health < 0.5f)
        {
            // Sends one buffered RPC per frame. With regenSpeed 0.1, this adds about 0.1 per
            // second and stops once Health reaches 0.5.
            pv.RPC("SyncHealth", RpcTarget.AllBuffered, regenSpeed * Time.deltaTime);
        }
    }

    public void AddHealth(float health)
    {
        pv.RPC("SyncHealthAdd", RpcTarget.AllBuffered, health);
    }

    [PunRPC]
    public void SyncHealth(float regen)
    {
        // Regen is scaled by the owner's deltaTime, so every client adds the same, and is not clamped.
        Health += regen; 
        HealthBar.GetComponentInChildren<Slider>().value = Health;
    }
    [PunRPC]
    public void SyncHealthAdd(float health)
    {
        // Healing is clamped to 0..1, unlike damage and regen; for example, 0.9 + 0.25 gives 1.
        Health = Mathf.Clamp(Health + health, 0f, 1f);
        HealthBar.GetComponentInChildren<Slider>().value = Health;
    }

    [PunRPC]
    public void SyncDamage(float damage)
    {
        Health -= damage;
        HealthBar.GetComponentInChildren<Slider>().value = Health;
    }

    public void OnTakeDamage(float damage)
    {
        pv.RPC("SyncDamage", RpcTarget.AllBuffered, damage);
    }

    void Die()
    {
        PhotonNetwork.LoadLevel(3);
        if (pv.IsMine)
        {
            PhotonNetwork.Destroy(this.gameObject);
        }
    }
}
