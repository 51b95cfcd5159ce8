/*
 * Keeps its object alive across scene loads and calls Messenger.Cleanup whenever it is disabled.
 */
using UnityEngine;

public sealed class MessengerHelper : MonoBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }

    public void OnDisable()
    {
        Messenger.Cleanup();
    }
} 
