/*
 * Names four skin colours: green, blue, yellow and red.
 */
using UnityEngine;

namespace Enums
{
    public enum SkinNode
    {
        GREEN,  BLUE, YELLOW, RED
    }

    
}
