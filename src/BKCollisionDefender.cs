/*
 * Routes trigger contacts on a defender: health and coin packs go to the stage, and foes stop and
 * switch to attacking.
 */
using UnityEngine;

public class BKCollisionDefender : MonoBehaviour
{
    private BKStage _stage;

    private void Awake()
    {
        _stage = GameObject.FindObjectOfType<BKStage>();
    }

    private void OnTriggerEnter(Collider other_)
    {
        if(other_.gameObject.tag == "Health")
        {
            _stage.GetHealthPack(other_.gameObject);
        }
        else if (other_.gameObject.tag == "Coin")
        {
            _stage.GetCoinPack(other_.gameObject);
        }
        else
        {
            //만약 에너미가 디펜더를 공격중일때는 움직임을 멈춘다.
            if(other_.gameObject.tag == "Foe")
            {
                // Zeroing velocity first halts the foe at the point where it touched the defender.
                other_.gameObject.GetComponent<BKFoe>().SetVelocity(0f);
                other_.gameObject.GetComponent<BKFoe>().SetAttack();
            }
        }
    }
}
