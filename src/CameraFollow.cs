/*
 * Follows the Target transform in LateUpdate. A Target tagged Machine is approached at a steady 8
 * units per second until within threshold; any other Target is snapped to its position plus offset
 * and looked at.
 */
using Photon.Pun;
using UnityEngine;
public class CameraFollow : MonoBehaviour
{
    public Transform Target;
    public Vector3 offset;
    public float smoothSpeed = 1;
    public float threshold = 0.1f;
    
    private Vector3 vel;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (Target != null && Target.gameObject.tag == "Machine"){
            smoothSpeed = 8;
        }else {
            smoothSpeed = 1;
        }
    }

    private void LateUpdate() {
        if (Target != null && Target.gameObject.tag != "Machine"){
            Vector3 smoothPos = Target.position + offset;
            // Lerp clamps t to 0..1 and smoothSpeed is 1 here, so the camera lands exactly on
            // smoothPos every frame.
            Vector3 to = Vector3.Lerp(transform.position, smoothPos, smoothSpeed );
            transform.position = to;
            transform.LookAt(Target);
        }else if (Target != null){
            Vector3 smoothPos = Target.position + offset;
            if (Vector3.Distance(transform.position, smoothPos) > threshold){
                Vector3 dir = (smoothPos - transform.position).normalized;
                transform.Translate(dir * Time.deltaTime * smoothSpeed);
            }
        }
    }
}
