/*
 * Cell that accepts drag targeting but ignores attack orders.
 */
using UnityEngine;

public class BacteriaParasite : TargetableBacteria
{
    public override void Attack(IBacteria selectedObject)
    {
    }
}
