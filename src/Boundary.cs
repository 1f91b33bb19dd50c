/*
 * Empty marker component; BulletBoy dies falling when it touches one.
 */
using UnityEngine;

public class Boundary : MonoBehaviour
{
}
