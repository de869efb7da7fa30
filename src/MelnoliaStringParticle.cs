using System;
using UnityEngine;


// This interface serves as a bridge between whoever tells Unity to render
// and whoever wants to build the run of string particles that Unity will render.
public interface IStringParticleRenderer
{
    /// <summary>
    /// Sets up capacity before any SetParticles call.
    /// </summary>
    void Init(int maxParticles, int maxStringLength);

    /// <summary>
    /// Only the first numParticles entries of the array are used.
    /// </summary>
    void SetParticles(StringParticle[] particles, int numParticles);
}

[Serializable]
// This structure is for containing rendering data for a single string:
// a position, a string, a scale and an RGBA color value.
public struct StringParticle
{
    public string m_Text;

    public Vector2 m_Position;

    public Vector2 m_Scale;

    public Color32 m_Color;
}
