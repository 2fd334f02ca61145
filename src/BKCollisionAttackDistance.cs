/*
 * Flags any foe that enters this range trigger as within melee attack distance.
 */
using UnityEngine;


public class BKCollisionAttackDistance : MonoBehaviour
{
    private void Awake()
    {
    }

    private void OnTriggerEnter(Collider other_)
    {
        if(other_.gameObject.tag == "Foe")
        {
           other_.gameObject.GetComponent<BKFoe>().SetMeleeAttackDistance(true);
        }
    }
}
