/*
 * An Item with no special attack: attacking simply throws it from its holder.
 */
using UnityEngine;

public class Miscellaneous : Item
{
    public override void Attack()
    {
        Throw();
    }
}
