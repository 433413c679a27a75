using UnityEngine;

/// <summary>
/// The platform's services (achievements). Initialized turns true once the platform has signed the
/// player in.
/// </summary>
public class APIManager : MonoBehaviour
{
    public static APIManager Instance;

    public bool Initialized;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Social.localUser.Authenticate(success => Initialized = success);
    }
}
