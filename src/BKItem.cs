/*
 * Tracks the timers of one usable item. Use stamps a start time, the effect runs for the table's
 * duration, and a fixed 30 second cooldown from that stamp resets everything. As a
 * ScriptableObject it gets no engine callbacks, so FixedUpdate has to be called for the timers to
 * advance. The two scale methods give progress from 0 to 1 for display.
 */
using UnityEngine;

public class BKItem : ScriptableObject
{
	// Child indexes of an item entry in the item panel: its Texts, Images and Buttons.
	public const int BKItem_Count = 0;
	public const int BKItem_Coin = 1;
	public const int BKItem_Icon = 0;
	public const int BKItem_PlugIn = 1;
	public const int BKItem_NormalButton = 2;
	public const int BKItem_PressButton = 3;
	public const int BKItem_Buy = 2;

	private BKItemTable	_tableData;
	private bool	_used;
	private float	_startTime;
	private float	_coolTime;
	public void FixedUpdate()
	{
		if (!_used)
		{
			if (_startTime > 0.0f)
			{
				if (_startTime + _tableData._durationTime < Time.fixedTime)
				{
					_used = true;
				}
			}
		}
		
		if (_coolTime > 0.0f)
		{
			if (_coolTime + 30.0f < Time.fixedTime)
			{
				_startTime = 0.0f;
				_coolTime = 0.0f;
				_used = false;
			}
		}
	}
	public void Initialize(BKItemTable tableData_)
	{
		_tableData = tableData_;
	}
	public BKItemTable GetTableData()
	{
		return _tableData;
	}
	public bool Use()
	{
		// Only an item that is neither running nor cooling down starts again.
		if (_coolTime == 0.0f)
		{
			_startTime= Time.fixedTime;			
			_coolTime = Time.fixedTime;
			return true;
		}
		return false;
	}
	public bool IsUsed()
	{
		// True only after a started effect has run out, until the cooldown resets it.
		return _startTime != 0.0f && _used == true;
	}
	public float GetDurationTimeScale()
	{
		if (_tableData._userActivation < 1)
		{
			return 1f;
		}
		if (_used)
		{
			return 1f;
		}
		if (_startTime > 0.0f)
		{
			// Fraction of the duration elapsed: 4 seconds into a 10 second effect gives 0.4.
			return Mathf.Min((Time.fixedTime - _startTime) / _tableData._durationTime, 1.0f);
		}
		
		return 0.0f;
	}
	public float GetCoolTimeScale()
	{
		if (_tableData._userActivation < 1)
		{
			return 1f;
		}
		if (_coolTime > 0.0f)
		{
			return Mathf.Min((Time.fixedTime - _coolTime) / 30.0f, 1.0f);
		}

		return 0.0f;
	}
}
