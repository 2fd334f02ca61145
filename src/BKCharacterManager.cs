/*
 * Builds defenders, projectiles, foes and pickup packs from prefabs under Resources, and sets each
 * one up through its component's Initialize. Defender and projectile prefabs and stats come from
 * the defender table entry for the given code. Foes take their stats from the foe table entry, but
 * their model is picked at random from six fixed paths. Each successful defender, projectile or
 * foe build uses the current running index and then advances it, and Reset puts all three indices
 * back to zero. Initialize must run first, because it fetches both tables from the scene's
 * BKTable.
 */
using UnityEngine;

public class BKCharacterManager : ScriptableObject
{
    /// <summary>
    /// Keyed by int code, and entries are cast to BKDefenderTable or BKFoeTable when used.
    /// </summary>
    private System.Collections.Hashtable    _defenderTable;
    private System.Collections.Hashtable    _foeTable;

    private int         _defenderIndex;
    private int         _projectileIndex;
    private int         _foeIndex;

    private string[]    _testFoeModel = new string[6];

    public void Initialize()
    {
        _defenderTable = GameObject.FindObjectOfType<BKTable>()._defenderTable;
        _foeTable = GameObject.FindObjectOfType<BKTable>()._foeTable;

        _defenderIndex = 0;
        _projectileIndex = 0;
        _foeIndex = 0;

        _testFoeModel[0] = "GameObject/Alien/Alien_Squid";
        _testFoeModel[1] = "GameObject/Alien/Alien_Drill";
        _testFoeModel[2] = "GameObject/Alien/Alien_Eyefour";
        _testFoeModel[3] = "GameObject/Alien/Alien_Suman";
        _testFoeModel[4] = "GameObject/Alien/Alien_Gunner";
        _testFoeModel[5] = "GameObject/Alien/Alien_Fist";
    }

    public void Reset()
    {
        _defenderIndex = 0;
        _projectileIndex = 0;
        _foeIndex = 0;
    }

    public GameObject CreateDefender(int code_)
    {
        bool _success = true;
        GameObject _go = null;

        // The table entry for code_ supplies the prefab path, and the same entry is handed to the
        // component below.
        _go = Instantiate(Resources.Load<GameObject>(((BKDefenderTable)_defenderTable[code_])._modelPrefebName));
        if(_go == null)
        {
            return null;
        }

        _success = _go.GetComponent<BKDefender>().Initialize(_defenderIndex, (BKDefenderTable)_defenderTable[code_]);
        if(!_success)
        {
            _go.GetComponent<BKDefender>().CleanUp();
            Destroy(_go);
            return null;        
        }

        // Advanced only after a successful Initialize, so a failed build does not use up an index.
        _defenderIndex ++;

        return _go;
    }
    public GameObject CreateProjectile(int code_, float addAttackRange_, BKDirection direction_ = BKDirection.BKDirection_None)
    {
        bool _success = true;
        GameObject _go = null;

        _go = Instantiate(Resources.Load<GameObject>(((BKDefenderTable)_defenderTable[code_])._weaponPrefebName));
            
        if(_go == null)
        {
            return null;
        }

        _success = _go.GetComponent<BKProjectile>().Initialize(_projectileIndex, (BKDefenderTable)_defenderTable[code_], addAttackRange_, direction_);
        if(!_success)
        {
              _go.GetComponent<BKProjectile>().CleanUp();
            Destroy(_go);
            return null;        
        }

        _projectileIndex ++;

        return _go;
    }

    public GameObject CreateFoe(int code_, float velocityMinScale_  = 1.0f, float velocityMaxScale_  = 1.0f, BKDirection direction_ = BKDirection.BKDirection_None)
    {
        bool _success = true;
        GameObject _go = null;

        // Integer Range excludes the upper bound and gives 0 to 5, one slot per model path.
        int _random = Random.Range(0,6);
        _go = Instantiate(Resources.Load<GameObject>(_testFoeModel[_random]));

        if(_go == null)
        {
            return null;
        }

        _success = _go.GetComponent<BKFoe>().Initialize(_foeIndex, (BKFoeTable)_foeTable[code_], direction_);
        if(!_success)
        {
              _go.GetComponent<BKFoe>().CleanUp();
            Destroy(_go);
            return null;
        }
        // Float Range includes both ends, so scales 0.8 and 1.2 turn a base velocity of 2 into a
        // value between 1.6 and 2.4.
        _go.GetComponent<BKFoe>().SetVelocity(_go.GetComponent<BKFoe>().GetVelocity() * Random.Range(velocityMinScale_, velocityMaxScale_));

        _foeIndex ++;

        return _go;
    }

    public GameObject CreateHealth(int health_)
    {
        bool _success = true;
        GameObject _go = null;

        _go = Instantiate(Resources.Load<GameObject>("GameObject/Misc/HealthPack"));
            
        if(_go == null)
        {
            return null;
        }

        // The amount is passed straight through, and the direction is left at None.
        _success = _go.GetComponent<BKHealth>().Initialize(health_, BKDirection.BKDirection_None);
        if(!_success)
        {
            return null;        
        }

        return _go;
    }


    public GameObject CreateCoin(int coin_)
    {
        bool _success = true;
        GameObject _go = null;

        _go = Instantiate(Resources.Load<GameObject>("GameObject/Misc/CoinPack"));
            
        if(_go == null)
        {
            return null;
        }

        // Same flow as CreateHealth but with BKCoin, whose None direction gives a random one of
        // four headings.
        _success = _go.GetComponent<BKCoin>().Initialize(coin_, BKDirection.BKDirection_None);
        if(!_success)
        {
            return null;        
        }

        return _go;
    }
}
