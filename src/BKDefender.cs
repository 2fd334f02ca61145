/*
 * Runs one placed defender: its stats from a BKDefenderTable, a texture animation chosen by state
 * and facing, an attack cooldown, health, audio and a death sequence. Initialize must run before
 * anything else, since it captures the GameObject, material and table data and builds the melee
 * weapon, range indicator and audio sources. Reset then restores the stats and reapplies the
 * range. FixedUpdate drives animation from _state and returns finished Attack or Hit sequences to
 * Idle, while death runs on its own timer until the state becomes Remove.
 */
using UnityEngine;
using UnityEngine.Audio;

public class BKDefender : MonoBehaviour
{
    /// <summary>
    /// Begin and End bound the three real sounds, and Count is End plus one, which is 3; Count
    /// sizes _audioSource.
    /// </summary>
    public enum BKAudioIndex
    {
        BKAudioIndex_None = -1,

        BKAudioIndex_Begin = 0,

            Attack = BKAudioIndex_Begin,
            Hit,
            Death,

        BKAudioIndex_End = Death,

        BKAudioIndex_Count,
    };

    public enum BKDefenderAttackType
    {
        BKDefenderAttackType_None = -1,

        BKDefenderAttackType_Begin = 0,

            Melee = BKDefenderAttackType_Begin,
            Ranged,

        BKDefenderAttackType_End = Ranged,

        BKDefenderAttackType_Count,
    };

    private BKDefenderTable     _tableData;

    /// <summary>
    /// Seconds between attacks, the inverse of the table's attacks per second.
    /// </summary>
    private float               _attackSpeed;
    private float               _nextAttackTime;
    private BKDirection         _direction;

    private GameObject          _defenderGO;
    private GameObject          _weaponGO;
    /// <summary>
    /// Range indicator, whose uniform scale always tracks _attackRange.
    /// </summary>
    private GameObject          _attackDistanceGO;
    private Material            _mat;

    public AudioClip[]          _audioClip;
    private AudioSource[]       _audioSource;
    public AudioMixer           _masterMixer;

    //garbage
    private Vector3             _scaleOrigin;
    /// <summary>
    /// Per-axis multiplier on _scaleOrigin; SetScale sets it, and the death sequence shrinks it.
    /// </summary>
    private Vector3             _scaleDelta;
    /// <summary>
    /// Both grow on every dead step, so the rise and the spin speed up over time.
    /// </summary>
    private float               _upDelta;
    private float               _rotationDelta;

    //state
    private BKCharacterState    _state;

    //visual
    public Texture[]            _aniTexture;
    private float               _aniTime;
    private int                 _aniStartIndex;
    private int                 _aniCurIndex;
    /// <summary>
    /// Zero means no death has been recorded yet, and SetState(Dead) stamps it only in that case.
    /// </summary>
    private float               _deadTime;
    private int                 _attackPower = 100;
    private int                 _maxHealth   = 100;
    private float               _attackRange = 1f;
    private int                 _health      = 100;

    private void Awake()
    {
    }

    public void Update()
    {
    }

    public void FixedUpdate()
    {
        //check
        if(_defenderGO)
        {
            //garbage
            Vector3 _offset = new Vector3(_scaleOrigin.x * _scaleDelta.x,_scaleOrigin.y * _scaleDelta.y,_scaleOrigin.z * _scaleDelta.z);
            // Applied on every step, for example origin (2,2,2) times delta (1,0.5,1) gives
            // (2,1,2).
            _defenderGO.transform.localScale = _offset;

            if(_mat)
            {
                // ani
                if(BKCharacterState.Idle == _state)
                {
                    // 초당 6프레임
                    if(_aniTime + 0.15f < Time.fixedTime)
                    {
                        //다음 텍스쳐 입히기
                        if(_aniTexture[_aniCurIndex])
                        {
                            // A null texture slot ends each sequence, and idle wraps back to its
                            // start frame and loops.
                            _mat.mainTexture = _aniTexture[_aniCurIndex];
                            _aniCurIndex ++;
                        }
                        else
                        {
                            _aniCurIndex = _aniStartIndex;
                            _mat.mainTexture = _aniTexture[_aniCurIndex];
                        }

                        _aniTime = Time.fixedTime;
                    }
                }
                // attack ani
                else if(_state == BKCharacterState.Attack)
                {
                    // 초당 50프레임
                    if(_aniTime + 0.02f < Time.fixedTime)
                    {
                        //다음 텍스쳐 입히기
                        if(_aniTexture[_aniCurIndex])
                        {
                            // Attack frames advance every 0.02 s and play once; the null slot that
                            // ends the sequence returns to Idle, which picks the idle frames for
                            // the current facing.
                            _mat.mainTexture = _aniTexture[_aniCurIndex];
                            _aniCurIndex ++;
                        }
                        else
                        {
                            //서있는 상태 에니메이션으로 돌리기
                            SetState(BKCharacterState.Idle);
                        }

                        _aniTime = Time.fixedTime;
                    }
                }
                // hit ani
                else if(_state == BKCharacterState.Hit)
                {
                    // 초당 50프레임
                    if(_aniTime + 0.02f < Time.fixedTime)
                    {
                        //다음 텍스쳐 입히기
                        if(_aniTexture[_aniCurIndex])
                        {
                            _mat.mainTexture = _aniTexture[_aniCurIndex];
                            _aniCurIndex ++;
                        }
                        else
                        {
                                    //서있는 상태 에니메이션으로 돌리기
                            SetState(BKCharacterState.Idle);                        
                        }

                        _aniTime = Time.fixedTime;
                    }
                }
                // dead ani
                else if(_state == BKCharacterState.Dead)
                {
                    // Dead frames loop every 0.05 s for as long as the state stays Dead.
                    if(_aniTime + 0.05f < Time.fixedTime)
                    {
                        //다음 텍스쳐 입히기
                        if(_aniTexture[_aniCurIndex])
                        {
                            _mat.mainTexture = _aniTexture[_aniCurIndex];
                            _aniCurIndex ++;
                        }
                        else
                        {
                            _aniCurIndex = _aniStartIndex;
                            _mat.mainTexture = _aniTexture[_aniCurIndex];
                        }
                        _aniTime = Time.fixedTime;
                    }

                    //에니메이션 수행한 뒤 꺼지는 듯한 연출 2초 후 좁아지기 시작
                    if(_deadTime + 2.0f < Time.fixedTime)
                    {
                        // Starting from 1, a step of 0.02 reaches 0 after 50 steps, and Max holds
                        // it there.
                        _scaleDelta.x = Mathf.Max(_scaleDelta.x - 0.02f, 0f);
                        _scaleDelta.y = Mathf.Max(_scaleDelta.y - 0.02f, 0f);
                        _scaleDelta.z = Mathf.Max(_scaleDelta.z - 0.02f, 0f);

                        _upDelta += 0.002f;

                        _rotationDelta += 20f;

                        Vector3 _temp;
                        _temp = new Vector3();
                        // The rise is applied on local z and adds up: _upDelta of 0.002, 0.004 and
                        // 0.006 moves it 0.012 in total after three steps.
                        _temp.Set(_defenderGO.transform.localPosition.x,_defenderGO.transform.localPosition.y,_defenderGO.transform.localPosition.z + _upDelta);
                        _defenderGO.transform.localPosition = _temp;

                        _temp.Set(_defenderGO.transform.localEulerAngles.x,_defenderGO.transform.localEulerAngles.y + _rotationDelta,_defenderGO.transform.localEulerAngles.z);
                        _defenderGO.transform.localEulerAngles = _temp;
                    }

                    //좁아지기 시작 3.3초 후 캐릭터 종료 호출
                    if(_deadTime + 3.3f < Time.fixedTime)
                    {
                        // Both timers count from _deadTime, so shrinking runs for about 1.3 s
                        // before the state becomes Remove.
                        SetState(BKCharacterState.Remove);
                    }
                }
            }
        }
    }

    public bool Initialize(int index_, BKDefenderTable tableData_)
    {
        bool _success = true;

        _tableData = tableData_;

        _attackPower    = _tableData._attackPower;
        _maxHealth      = _tableData._maxHealth;
        _attackRange    = _tableData._attackRange;
        _health         = _maxHealth;

        // For example, 2 attacks per second gives 0.5 s between attacks.
        _attackSpeed = 1f / _tableData._attackPerSecond;
        // Zero lets the first AttackTime call succeed at once.
        _nextAttackTime = 0f;

        _defenderGO = this.gameObject;
        if(_defenderGO == null)
        {
            _success = false;

            return _success;
        }

        // The material instance is cached once, and the animation swaps its main texture.
        _mat = _defenderGO.GetComponent<Renderer>().material;

        _scaleOrigin = _defenderGO.transform.localScale;
        _scaleDelta = new Vector3(1, 1, 1);

        _upDelta = 0f;
        _rotationDelta = 0f;

        //근접 공격 무기는 처음부터 나온 오브젝트
        if(_tableData._attackType == BKDefenderAttackType.Melee)
        {
            // The melee weapon is a separate root object made up front, not a child of the
            // defender, so CleanUp and SetActive handle it directly.
            _weaponGO = GameObject.Instantiate(Resources.Load<GameObject>(_tableData._weaponPrefebName));
            if(_weaponGO == null)
            {
                _success = false;

                return _success;
            }

            BoxCollider _col = _weaponGO.GetComponent<BoxCollider>();
            Vector3     _temp = _col.size;
            // Collider depth scales with range, so a range of 1.5 gives a depth of 150.
            _temp.Set(_temp.x, _temp.y, _attackRange *100f);
            _col.size = _temp;
        }

        // Every defender, melee or ranged, gets this range indicator, scaled evenly to
        // _attackRange.
        _attackDistanceGO = GameObject.Instantiate(Resources.Load<GameObject>("GameObject/Defender/AttackDistance"));
        if(_attackDistanceGO == null)
        {
            _success = false;

            return _success;
        }

        Vector3 _temp2 = _attackDistanceGO.transform.localScale;
        _temp2.Set(_attackRange, _attackRange, _attackRange);
        _attackDistanceGO.transform.localScale = _temp2;

        _audioSource = new AudioSource[(int)BKAudioIndex.BKAudioIndex_Count];

        // End is inclusive, so there is one source per clip (Attack, Hit and Death), each routed
        // to the first mixer group matching "Effect".
        for(int i = (int)(BKAudioIndex.BKAudioIndex_Begin); i <= (int)(BKAudioIndex.BKAudioIndex_End); ++i)
        {
            _audioSource[i] = this.gameObject.AddComponent<AudioSource>();

            // _audioClip must hold at least three clips, in enum order.
            _audioSource[i].clip = _audioClip[i];
            _audioSource[i].outputAudioMixerGroup = _masterMixer.FindMatchingGroups("Effect")[0];

            _audioSource[i].playOnAwake = false;
            _audioSource[i].loop = false;
        }

        return _success;
    }

    /// <summary>
    /// Destroys the indicator, weapon and defender one by one, because they are independent
    /// objects.
    /// </summary>
    public void CleanUp()
    {
        if (_attackDistanceGO != null)
        {
            GameObject.Destroy(_attackDistanceGO);
        }
        if (_weaponGO != null)
        {
            GameObject.Destroy(_weaponGO);
        }
        if (_defenderGO != null)
        {
            GameObject.Destroy(_defenderGO);
        }
    }

    public void Reset()
    {
        _attackPower    = _tableData._attackPower;
        _maxHealth      = _tableData._maxHealth;
        _attackRange    = _tableData._attackRange;
        // Adding zero after restoring the base range applies that range again to the weapon
        // collider and the indicator.
        SetAttackRange(0f);
        _health         = _tableData._maxHealth;

        _attackSpeed = 1f / _tableData._attackPerSecond;
        _nextAttackTime = 0f;

        _state = BKCharacterState.Idle;

        _aniStartIndex = 0;
        _aniCurIndex = 0;

        _upDelta = 0f;
        _rotationDelta = 0f;
        _deadTime = 0f;

        //회전했던 것 원상 복구
        Vector3 _origin = new Vector3(0,0,0);
        // Undoes the spin added by the death sequence.
        _defenderGO.transform.localEulerAngles = _origin;
    }

    //basic
    public int GetCode()
    {
        return _tableData._code;
    }

    public void SetActive(bool enable_)
    {
        // Toggles the weapon only for melee defenders, since only they have one.
        _defenderGO.SetActive(enable_);
        if(_weaponGO != null)
        {
            _weaponGO.SetActive(enable_);
        }

        _attackDistanceGO.SetActive(enable_);
    }

    public void SetVisibleAttackRange(bool enable_)
    {
        _attackDistanceGO.SetActive(enable_);
    }

    public void SetPosition(Vector3 position_)
    {
        _defenderGO.transform.position  = position_;
    }

    public void SetScale(Vector3 scale_)
    {
        // Stored as a multiplier, which FixedUpdate applies to the original scale on the next
        // step.
        _scaleDelta = scale_;
    }

    public BKCharacterState GetState()
    {
        return _state;
    }

    public void SetState(BKCharacterState state_)
    {
        _state = state_;

        if(_state == BKCharacterState.Idle) //idle
        {
            // Frame layout in _aniTexture: idle starts at direction*10+10, attack at
            // direction*5+50, hit at 70 or 75, and dead at 80 or 90; direction value 2 gives idle
            // from 30 and attack from 60.
            _aniStartIndex = ((int)_direction)* 10 + 10;
            _aniCurIndex = _aniStartIndex;
        }
        else if(_state == BKCharacterState.Attack) //attack
        {
            _aniStartIndex = ((int)_direction)* 5 + 50;
            _aniCurIndex = _aniStartIndex;
        }
        else if(_state == BKCharacterState.Hit) //hit
        {
            // Only two hit and two dead sequences exist: one for the left-facing directions and
            // one for all others.
            if(_direction == BKDirection.LeftTop || _direction == BKDirection.LeftBottom)
            {
                _aniStartIndex = 70;
            }
            else
            {
                _aniStartIndex = 75;
            }
            _aniCurIndex = _aniStartIndex;

        }
        else if(_state == BKCharacterState.Dead) //dead
        {
            if(_direction == BKDirection.LeftTop || _direction == BKDirection.LeftBottom)
            {
                _aniStartIndex = 80;
            }
            else
            {
                _aniStartIndex = 90;
            }
            _aniCurIndex = _aniStartIndex;
            // Keeps the first death time, so repeated Dead calls do not restart the timers.
            if(_deadTime == 0)
            {
                _deadTime = Time.fixedTime;
            }
        }
    }

    public void SetDirection(BKDirection direction_)
    {
        // Facing is frozen once the defender is dead, so the death frames are not replaced.
        if(_state != BKCharacterState.Dead
            && _state != BKCharacterState.Remove)
        {
            //디폴트값일 경우 이펙트를 수행하지 않는다.
            if(direction_ == BKDirection.BKDirection_None)
            {
                _aniStartIndex = 0;
                _aniCurIndex = 0;
            }
            else if(_direction != direction_)
            {
                // Restarting idle frames only on a real change keeps the loop running when the
                // same direction is set again.
                _aniStartIndex = ((int)direction_)* 10 + 10;
                _aniCurIndex = _aniStartIndex;
            }

            _direction = direction_;

            //update weapon
            if(_tableData._attackType == BKDefenderAttackType.Melee)
            {
                _weaponGO.transform.localEulerAngles = Vector3.zero;
                _weaponGO.transform.localPosition = Vector3.zero;

                // The weapon yaws to direction*90-45 degrees, for example 45 for value 1, and then
                // moves forward by half the range.
                _weaponGO.transform.Rotate ( 0f, 90f*((int)direction_) - 45f, 0f);
                _weaponGO.transform.Translate(0f, 0f, _attackRange*0.5f);
            }
        }
    }

    public BKDirection GetDirection()
    {
        return _direction;
    }

    public BKDefenderAttackType GetAttackType()
    {

        return _tableData._attackType;
    }

    public bool AttackTime()
    {
        // A cooldown gate that returns true at most once per _attackSpeed seconds and plays the
        // attack sound; a Dead defender never attacks.
        if(_nextAttackTime <= Time.fixedTime && _state != BKCharacterState.Dead)
        {
            _nextAttackTime = Time.fixedTime + _attackSpeed;

            //audio
            _audioSource[(int)BKAudioIndex.Attack].Play();

            return true;
        }

        return false;
    }

    public int GetAttackPower()
    {
        return _attackPower;
    }

    public void SetAttackRange(float additionalRange_)
    {
        // This is additive, so each call stacks on the current range, and Reset restores the base
        // range first.
        _attackRange += additionalRange_;

        //update weapon
        if(_tableData._attackType == BKDefenderAttackType.Melee)
        {
            BoxCollider _col = _weaponGO.GetComponent<BoxCollider>();
            Vector3     _temp = _col.size;
            _temp.Set(_temp.x, _temp.y, _attackRange *100f);
            _col.size = _temp;
        }

        //update attackDistance
        Vector3 _temp2 = _attackDistanceGO.transform.localScale;
        _temp2.Set(_attackRange, _attackRange, _attackRange);
        _attackDistanceGO.transform.localScale = _temp2;
    }

    public void SetHealth(int health_)
    {
        // Clamps health to the range 0 to _maxHealth, without changing state, sound or animation.
        _health = health_;
        
        //기준값 체크
        if(_health < 0)
        {
            _health = 0;
        }
        else if(_health > _maxHealth)
        {
            _health = _maxHealth;
        }
    }

    public int AddHealth(int health_)
    {
        // Negative values deal damage and positive ones heal. After the add, _health > _health +
        // health_ holds only for a negative amount, so damage that is survived triggers Hit; for
        // example, 100 minus 30 leaves 70, and 70 > 40.
        _health += health_;

        //기준값 체크
        if(_health <= 0)
        {
            _health = 0;

            //die audio
            SetState(BKCharacterState.Dead);
            // The argument is a playback delay given in samples.
            _audioSource[(int)BKAudioIndex.Death].Play(220000);
        }
        else if(_health > _health + health_)
        {
            //hit audio
            SetState(BKCharacterState.Hit);
            _audioSource[(int)BKAudioIndex.Hit].Play();
        }
        else if(_health > _maxHealth)
        {
            // Only heals reach this clamp, so 80 plus 50 becomes 100 when the maximum is 100.
            _health = _maxHealth;
        }

        return _health;
    }

    public int GetHealth()
    {
        return _health;
    }

    public void SetMaxHealth(int maxhealth_)
    {
        // Current health is not clamped here.
        _maxHealth = maxhealth_;
    }

    public int GetMaxHealth()
    {
        return _maxHealth;
    }

    public int GetCoinPrice()
    {
        return _tableData._coinPrice;
    }

    public float GetCashPrice()
    {
        return _tableData._cashPrice;
    }
}
