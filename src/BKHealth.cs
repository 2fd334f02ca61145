/*
 * Moves one health pickup. Initialize records its amount, turns it to one of four right-angle
 * headings and sets it 10 units back; then each fixed step FixedUpdate advances it along local z
 * and loops its texture frames.
 */
using UnityEngine;

public class BKHealth : MonoBehaviour
{
	private int _health;
	public GameObject _go;

	public Texture[] _aniTexture;
	private float _aniTime;
	private int _aniStartIndex;
	private int _aniCurIndex;

	private float _velocity = 0.05f;
	
	void FixedUpdate () 
	{
		if (_go)
		{
			Material mat = _go.GetComponent<Renderer>().material;
			// Frames change every 0.08 seconds. The array needs a null entry after the last frame,
			// where the run loops back to frame 0.
			if (_aniTime + 0.08f < Time.fixedTime)
			{
				if (_aniTexture[_aniCurIndex])
				{
					mat.mainTexture = _aniTexture[_aniCurIndex];
					++_aniCurIndex;
				}
				else
				{
					_aniCurIndex = _aniStartIndex;
					mat.mainTexture = _aniTexture[_aniCurIndex];
				}
				
				_aniTime = Time.fixedTime;
			}
			
			_go.transform.Translate(0f, 0f, _velocity);
		}
	}
	public bool Initialize(int health_, BKDirection direction_ = BKDirection.BKDirection_None)
	{
		bool success = true;

		_go = gameObject;
		if(_go == null)
		{
			success = false;
			return success;
		}
		
		_health = health_;
		
		Vector3 directionRotate;
		if (direction_ == BKDirection.BKDirection_None)
		{
			// Yaw is 0, 90, 180 or 270, without the foe's 45 degree offset.
			directionRotate = new Vector3(0f, 90f * Random.Range(0, 4), 0f);			
		}
		else
		{
			directionRotate = new Vector3(0f, 90f * (int)direction_, 0f);
		}
		_go.transform.Rotate(directionRotate);		
		_go.transform.Translate(0f, 0f, -10f);	
		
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
	public int GetHealth()
	{
		return _health;
	}
}
