/*
 * Scrolls the material's main texture sideways by 0.003 each physics step, keeping the vertical
 * offset at 1.
 */
using UnityEngine;

public class BKBackground : MonoBehaviour
{
    public Material _elementMat;

    private Vector2 _textureOffset = new Vector2(0f,1.0f);
    private float   _scrollSpeed = 0.003f;

    private void FixedUpdate()
    {
        _textureOffset.x += _scrollSpeed;   
        _elementMat.SetTextureOffset("_MainTex", _textureOffset);
    }
}
