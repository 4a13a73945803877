using UnityEngine;

/// <summary>
/// The music spectrum behind the gameplay, drawn by its View.
/// </summary>
public class SpectrumLiveController : MonoBehaviour
{
    public SpectrumView View;
}
