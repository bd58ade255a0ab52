using UnityEngine;

/// <summary>
/// Progress of a sliding panel: Value runs from 0 to 1 while Show is set and back while it is not.
/// </summary>
public class Slider
{
    private const float Speed = 4f;

    public bool Show;
    private float value;

    public float Value
    {
        get { return value; }
    }

    public float UnValue
    {
        get { return 1 - value; }
    }

    public void Update()
    {
        value = Mathf.Clamp01(value + (Show ? Speed : -Speed) * Time.deltaTime);
    }
}
