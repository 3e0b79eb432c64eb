/*
 * Defines a concrete UnityEvent type whose listeners receive one bool when invoked.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Garlarel.LightManagement
{
    public class PlayerInRoom : UnityEvent<bool>
    {
        
    }

}
