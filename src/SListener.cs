/*
 * Keeps a single instance alive across scene loads. The first instance to wake sets a static flag
 * and marks itself persistent, and any later instance destroys its own GameObject. The enable and
 * disable hooks do nothing.
 */
using UnityEngine;

public class SListener : MonoBehaviour
{
    private bool _debug;

    private static bool _instanceFound = false;

    public void Awake()
    {
        OwnAwake();
    }

    void OwnAwake()
    {
        if (_instanceFound)
        {
            Destroy(gameObject);
            return;
        }
        _instanceFound = true;
        DontDestroyOnLoad(this);

    }

    
    public void OnEnable()
    {
        OwnOnEnable();
    }

    private void OwnOnEnable()
    {
    }

    public void OnDisable()
    {
        OwnOnDisable();
    }

    private void OwnOnDisable()
    {
    }

}
