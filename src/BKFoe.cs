/*
 * Drives one enemy. Initialize copies its stats from a table entry, turns it to one of four
 * diagonal headings and adds one audio source per sound. Each fixed step FixedUpdate plays the
 * texture frames of the current state, moves the object along its local x axis and, once pulled
 * out, shrinks it. SetState picks the frame run for each state and, on death, hands the body to
 * physics; AddHealth and AttackTime drive the state from damage and the attack timer. Initialize
 * must run first, because the other calls use the table data and audio sources it sets.
 */
using UnityEngine;
using UnityEngine.Audio;
public class BKFoe : MonoBehaviour
{
	private BKFoeTable _tableData;
	private int _attackPower = 10;
	private float _velocity = 0.1f;
	private int _health = 100;
	private float _attackSpeed = 1.0f;
	private float _nextAttackTime;
	private bool _meleeAttackDistance;
	
	private BKDirection	_direction;
	private Vector3		_directionRotate;
	
	private GameObject _foeGO;
	private Material _mat;
	/// <summary>
	/// Indexes into _audioClip and _audioSource; Count is 3, so _audioClip needs at least three
	/// clips.
	/// </summary>
	public enum BKAudioIndex
	{
		BKAudioIndex_None = -1,
		BKAudioIndex_Begin = 0,
		Attack = BKAudioIndex_Begin,
		Hit,
		Death,
		BKAudioIndex_End = Death,
		BKAudioIndex_Count = BKAudioIndex_End + 1
	}
	public AudioClip[] _audioClip;
	private AudioSource[] _audioSource;
	public AudioMixer _masterMixer;

	private BKCharacterState _state;
	
	/// <summary>
	/// Frames of all states share one array; each state's run must end in a null entry, which
	/// FixedUpdate treats as the end of that run.
	/// </summary>
	public Texture[] _aniTexture;
	private float _aniTime;
	private int _aniStartIndex;
	private int _aniCurIndex;
	
	private float _texAlpha = 1.0f;
	
	private bool _pullout;
	
	// Update is called once per frame
	void Update ()
	{
	}
	/// <summary>
	/// A state shows its next frame once its interval has passed: 0.15 seconds for Idle and 0.02
	/// for the others. At the null entry Idle and Dead loop back to their first frame, Hit returns
	/// to Idle, and Attack returns to Idle only while health is above zero.
	/// </summary>
	void FixedUpdate()
	{
		if (_foeGO)
		{
			if (_mat)
			{
				if (_state == BKCharacterState.Idle)
				{
					if (_aniTime + 0.15f < Time.fixedTime)
					{
						if (_aniTexture[_aniCurIndex])
						{
							_mat.mainTexture = _aniTexture[_aniCurIndex];
							++_aniCurIndex;
						}
						else
						{
							_aniCurIndex = _aniStartIndex;
							_mat.mainTexture = _aniTexture[_aniCurIndex];
						}
						
						_aniTime = Time.fixedTime;
					}
				}
				else if(_state == BKCharacterState.Attack)
				{
					if (_aniTime + 0.02f < Time.fixedTime)
					{
						if (_aniTexture[_aniCurIndex])
						{
							_mat.mainTexture = _aniTexture[_aniCurIndex];
							++_aniCurIndex;
						}
						else if (_health > 0)
						{
							SetState(BKCharacterState.Idle);
						}
						
						_aniTime = Time.fixedTime;
					}
				}
				else if(_state == BKCharacterState.Hit)
				{
					if (_aniTime + 0.02f < Time.fixedTime)
					{
						if (_aniTexture[_aniCurIndex])
						{
							_mat.mainTexture = _aniTexture[_aniCurIndex];
							++_aniCurIndex;
						}
						else
						{
							SetState(BKCharacterState.Idle);
						}	

						_aniTime = Time.fixedTime;
					}
				}
				else if(_state == BKCharacterState.Dead)
				{
					if (_aniTime + 0.02f < Time.fixedTime)
					{
						if (_aniTexture[_aniCurIndex])
						{
							_mat.mainTexture = _aniTexture[_aniCurIndex];
							++_aniCurIndex;
						}
						else
						{
							_aniCurIndex = _aniStartIndex;
							_mat.mainTexture = _aniTexture[_aniCurIndex];
					    }

						_aniTime = Time.fixedTime;
					}
					// Alpha drops 0.025 each fixed step, so from 1.0 it reaches zero after 40
					// steps and the state becomes Remove.
					_texAlpha -= 0.025f;
					_mat.color = new Color(_mat.color.r, _mat.color.g, _mat.color.b, _texAlpha);
					if (_texAlpha <= 0.0f)
					{
						SetState(BKCharacterState.Remove);
				    }
				}	
			}
			_foeGO.transform.Translate(_velocity, 0f, 0f);
			if (_pullout)
			{
				Vector3 scale = new Vector3(_foeGO.transform.localScale.x - 0.003f, _foeGO.transform.localScale.y - 0.003f, _foeGO.transform.localScale.z - 0.003f);
				_foeGO.transform.localScale = scale;
			}
			
		}
	}
	/// <summary>
	/// Returns false only when gameObject is null; tableData_ is read before that check, so it must
	/// not be null.
	/// </summary>
	public bool Initialize(int index_, BKFoeTable tableData_, BKDirection direction_ = BKDirection.BKDirection_None)
	{
		bool success = true;

		_tableData = tableData_;

		_attackPower = _tableData._attackPower;
		_velocity = _tableData._velocity;
		_health = _tableData._maxHealth;
		_attackSpeed = 1.0f / _tableData._attackPerSecond;
		_nextAttackTime = 0.0f;
		
		_direction = direction_;
		
		_foeGO = gameObject;
		
		if(_foeGO == null)
		{
			success = false;
			return success;
		}
		
		if (direction_ == BKDirection.BKDirection_None)
		{
			// Headings 0 to 3 give yaw 45, 135, 225 or 315 degrees.
			_direction = (BKDirection)Random.Range(0, 4);
			_directionRotate = new Vector3(0f, 45f + 90f * (int)_direction, 0f);
		}
		else
		{
			_directionRotate = new Vector3(0f, 45f + 90f * (int)direction_, 0f);
        }
		
		_foeGO.transform.Rotate(_directionRotate);
		// Starts 6.5 units back along its rotated x axis.
		_foeGO.transform.Translate(-6.5f, 0f, 0f);
		
		_mat = _foeGO.GetComponent<Renderer>().material;
		Vector2 UVScale;
		UVScale.x = -1.0f;
		UVScale.y = -1.0f;
		// U stays mirrored for every heading; V is unmirrored only at yaw 135 and 225.
		if (_directionRotate.y >= 90 && _directionRotate.y <= 270)
		{
			UVScale.y = 1.0f;
		}
		_mat.SetTextureScale("_MainTex", UVScale);

		_audioSource = new AudioSource[(int)BKAudioIndex.BKAudioIndex_Count];
		for (int i = 0; i < (int)BKAudioIndex.BKAudioIndex_Count; ++i)
		{
			_audioSource[i] = gameObject.AddComponent<AudioSource>();
			_audioSource[i].clip = _audioClip[i];
			_audioSource[i].outputAudioMixerGroup = _masterMixer.FindMatchingGroups("Effect")[0];
			_audioSource[i].playOnAwake = false;
			_audioSource[i].loop = false;
		}
		
		Vector3 modelScale = _foeGO.transform.localScale;
		modelScale.Set(modelScale.x * _tableData._modelSizeScale,modelScale.y * _tableData._modelSizeScale,modelScale.z * _tableData._modelSizeScale);
		_foeGO.transform.localScale = modelScale;
		
		return success;
	}
	public void CleanUp()
	{
		if (_foeGO != null)
		{
			Destroy(_foeGO);
		}
	}
	public GameObject GetGameObject()
	{
		return _foeGO;
	}
	public BKCharacterState GetState()
	{
		return _state;
	}
	/// <summary>
	/// Sets where the state's frame run begins: 0 for Idle, 10 for Attack, 15 for Hit and Dead.
	/// Other states leave the frame index unchanged.
	/// </summary>
	public void SetState(BKCharacterState state_)
	{
		_state = state_;
		
		if (_state == BKCharacterState.Idle)
		{
			_aniStartIndex = 0;
			_aniCurIndex = _aniStartIndex;	
		}
		else if (_state == BKCharacterState.Attack)
		{
			_aniStartIndex = 10;
			_aniCurIndex = _aniStartIndex;
		}
		else if (_state == BKCharacterState.Hit)
		{
			_aniStartIndex = 15;
			_aniCurIndex = _aniStartIndex;
		}
		else if (_state == BKCharacterState.Dead)
		{
			_aniStartIndex = 15;
			_aniCurIndex = _aniStartIndex;
			
			_velocity = 0f;
			_foeGO.GetComponent<Rigidbody>().useGravity = true;
			
			// Launches the body at 5 along x and 6 along z, with x flipped for the two left
			// headings.
			Vector3 forceVector = new Vector3(5f, 0f, 6f);
			if (_direction == BKDirection.LeftTop ||_direction == BKDirection.LeftBottom)
			{
				forceVector.x = forceVector.x * -1f;
			}
		
			_foeGO.GetComponent<Rigidbody>().velocity = forceVector;
		}
		
	}
	/// <summary>
	/// Fires only for a stopped foe that is neither dead nor removed, and only once the cooldown
	/// has passed; it then books the next attack. With 2 attacks per second the gap is 0.5 seconds.
	/// </summary>
	public bool AttackTime()
	{
		if ( _velocity == 0f && 
			( _state != BKCharacterState.Dead && _state != BKCharacterState.Remove ) &&
			_nextAttackTime <= Time.fixedTime)
		{
			_nextAttackTime = Time.fixedTime + _attackSpeed;
			_audioSource[(int)BKAudioIndex.Attack].Play();
			return true;
		}
		return false;
	}
	public int GetAttackPower()
	{
		return _attackPower;
	}
	/// <summary>
	/// Adds a signed change. Reaching zero clamps health to 0 and starts death. Any other negative
	/// change starts the hit reaction, and a positive change is capped at the table maximum.
	/// </summary>
	public int AddHealth(int health_)
	{
		_health = _health + health_;
		
		if (_health <= 0)
		{
			_health = 0;
			SetState(BKCharacterState.Dead);
			_audioSource[(int)BKAudioIndex.Death].Play();
		}
		else if (_health > (_health + health_))
		{
			SetState(BKCharacterState.Hit);
			_audioSource[(int)BKAudioIndex.Hit].Play();
		}
		else if (_health > _tableData._maxHealth)
		{
			_health = _tableData._maxHealth;
		}
		 
		return _health;
	}
	public int GetHealth()
	{
		return _health;
	}
	public int GetMaxHealth()
	{
		return _tableData._maxHealth;
	}
	public float GetVelocity()
	{
		return _velocity;
	}
	public void SetVelocity(float velocity_)
	{
		_velocity = velocity_;
	}
	/// <summary>
	/// Delays the first attack by the table's first attack time, counted from now.
	/// </summary>
	public void SetAttack()
	{
		_nextAttackTime = Time.fixedTime + _tableData._firstAttackTime;
	}
	public int GetDefeatScore()
	{
		return _tableData._defeatScore;
	}
	public void SetMeleeAttackDistance(bool meleeAttackDistance_)
	{
		_meleeAttackDistance = meleeAttackDistance_;
	}
	public bool GetMeleeAttackDistance()
	{
		return _meleeAttackDistance;
	}
	public void SetPullout()
	{
		_pullout = true;
	}
}
