/*
 * Base component tagging a projectile as laser or EMP; LaserController extends it.
 */
using UnityEngine;

public class Missile : MonoBehaviour
{
    public enum MissileType { laser, EMP };

    public MissileType type;

    public Missile()
    {

    }

}
