/*
 * Moves a coin pickup along one of four right-angle headings while cycling its texture frames.
 * Initialize turns the object and steps it back 10 units along the new heading. FixedUpdate then
 * advances it 0.038 units per physics step, so it crosses its spawn point again after about 263
 * steps.
 */
using UnityEngine;

public class BKCoin : MonoBehaviour
{
    private int         _amount;

    private GameObject  _go;

    private float       _velocity = 0.038f;

    public Texture[]    _aniTexture;
    private float       _aniTime;
    private int         _aniStartIndex;
    private int         _aniCurIndex;

    public void Update()
    {
    }

    public void FixedUpdate()
    {
        if(_go)
        {
            Material mat = _go.GetComponent<Renderer>().material;

            //ani
            if(_aniTime + 0.15f < Time.fixedTime)
            {
                // A null slot marks the end of the frame sequence and wraps playback back to
                // _aniStartIndex.
                if(_aniTexture[_aniCurIndex])
                {
                    mat.mainTexture = _aniTexture[_aniCurIndex];
                    _aniCurIndex ++;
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

    public bool Initialize(int amount_, BKDirection direction_ = BKDirection.BKDirection_None)
    {
        bool _success = true;

        _go = this.gameObject;
        if(_go == null)
        {
            _success = false;

            return _success;
        }

        //init
        _amount = amount_;

        Vector3 _direction;

        //디폴트값일 경우 아무 방향에서나 나오도록
        if(direction_ == BKDirection.BKDirection_None)
        {
            // Integer Range yields 0 to 3, which means 0, 90, 180 or 270 degrees of yaw.
            _direction = new Vector3(0, 90f * Random.Range(0, 4),0);
        }
        else
        {
            _direction = new Vector3(0, 90f * (int)direction_,0);
        }
        _go.transform.Rotate ( _direction );
        // This is a local-space move, so the coin ends up behind its spawn point along its new
        // facing.
        _go.transform.Translate(0f, 0f, -10f);

        return _success;
    }

    public void CleanUp ()
    {
        if (_go != null)
        {
             GameObject.Destroy(_go);
        }
    }

    //basic
    public GameObject GetGameObject ()
    {
        return _go;
    }

    public int GetAmount()
    {
        return _amount;
    }
}
