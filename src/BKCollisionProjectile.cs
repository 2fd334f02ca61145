/*
 * Passes a projectile's first contact with a live foe to the stage's ranged attack.
 */
using UnityEngine;

public class BKCollisionProjectile : MonoBehaviour
{
    private BKStage _stage;

    private void Awake()
    {
        _stage = GameObject.FindObjectOfType<BKStage>();
    }

    private void OnTriggerEnter(Collider other_)
    {
        if(other_.gameObject.tag == "Foe")
        {
            // Foes already in Dead or Remove are skipped, so they take no further hits.
            if((other_.gameObject.GetComponent<BKFoe>().GetState() != BKCharacterState.Dead)
                && (other_.gameObject.GetComponent<BKFoe>().GetState() != BKCharacterState.Remove))
            {
                _stage.AttackFoeRanged(other_.gameObject, this.gameObject);
            }
        }
    }
}
