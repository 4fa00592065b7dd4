/*
 * Declares an empty component with no fields or behaviour.
 */
using Photon.Pun;
using UnityEngine;

public class AmmoSwitch : MonoBehaviour
{
    
}
