/*
 * Drives a dissolve effect on this object's Image material, in edit mode as well as play mode. The
 * progress value goes to the shader's _Level every frame, and the noise texture is chosen from the
 * _dissolve flag at start and on each OnGUI call, so inspector changes show without entering play
 * mode.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class DissolveResolveAnimation : MonoBehaviour
{
    [SerializeField]
    [Range(0,1)]
    float _dissolveResolveProgress;
    [SerializeField]
    Texture2D _dissolveTexture;
    [SerializeField]
    Texture2D _resolveTexture;
    [SerializeField]
    bool _dissolve;

    void Start ()
    {
        changeTexture();
    }

    void OnGUI ()
    {
        changeTexture();
    }

    void Update ()
    {
        GetComponent<Image>().material.SetFloat("_Level", _dissolveResolveProgress);
    }

    void changeTexture()
    {
        if( _dissolve )
        {
            GetComponent<Image>().material.SetTexture("_NoiseTex", _dissolveTexture);
        }
        else
        {
            GetComponent<Image>().material.SetTexture("_NoiseTex", _resolveTexture);
        }

    }
}
