/*
 * Moves one spinning projectile outward from its parent's origin. Initialize sets its speed, range
 * and heading. Each fixed step rebuilds the pose from scratch and pushes it further out until it
 * reaches its range, which GetOutOfRange reports.
 */
using UnityEngine;

public class BKProjectile : MonoBehaviour
{
	private float _attackRange;
	private float _currentRange;
	private float _velocity = 0.05f;
	private float _currentRotation;
	
	private BKDirection	_direction;
	private Vector3		_directionRotate;
	
	private bool		_outOfRange;

	private GameObject	_go;
	
	void FixedUpdate()
	{
		if (_go)
		{
			// Resetting the local pose first keeps the rotations and the move below from stacking
			// up across steps.
			_go.transform.localEulerAngles = Vector3.zero;
			_go.transform.localPosition = Vector3.zero;
			
			_go.transform.Rotate(_directionRotate);
			_go.transform.Translate(0f, 0f, _currentRange);
			
			_go.transform.Rotate(Vector3.up, _currentRotation);
			
			_currentRotation = _currentRotation + 11f;
			_currentRange = _currentRange + _velocity;
			
			// With range 3 and speed 0.5, starting at 1, the flag is set on the fourth step.
			if (_currentRange >= _attackRange)
			{
				_outOfRange = true;
			}
		}
	}
	public bool Initialize(int index_, BKDefenderTable tableData_, float addAttackRange_, BKDirection direction_ = BKDirection.BKDirection_None)
	{
		bool success = true;

		_go = gameObject;
		if (_go == null)
		{
			success = false;
			return success;
		}
		
		_velocity = tableData_._projectileSpeed;
		_attackRange = tableData_._attackRange + addAttackRange_;
		_currentRange = 1f;

		_direction = direction_;
		
		if (direction_ == BKDirection.BKDirection_None)
		{
			// Yaw is -45, 45, 135 or 225.
			_directionRotate = new Vector3(0f, 90f * Random.Range(0, 4) - 45f, 0f);
		}
		else
		{
			_directionRotate = new Vector3(0f, 90f * (int)_direction - 45f, 0f);
		}
		_go.transform.Rotate(_directionRotate);
		_go.transform.Translate(0f, 0f, 1f);		
		
		return success;
	}
	
	public void CleanUp()
	{
		if (_go != null)
		{
			Destroy(_go);
		}
	}
	
	public GameObject GetGameObject()
	{
		return _go;
	}
	
	public bool GetOutOfRange()
	{
		return _outOfRange;
	}
}
