// Stand-in for Internet Reachability Verifier: the network check. Its status is verified unless the host sets
// another; Application.internetReachability follows it.
using UnityEngine;

public class InternetReachabilityVerifier : MonoBehaviour
{
    public enum Status { Offline, PendingVerification, Error, Mismatch, NetVerified }

    static InternetReachabilityVerifier _instance;

    public static InternetReachabilityVerifier Instance
    {
        get
        {
            if (_instance == null) _instance = FindObjectOfType<InternetReachabilityVerifier>();
            return _instance;
        }
    }

    [SerializeField] Status _status = Status.NetVerified;

    public Status status
    {
        get { return _status; }
        set
        {
            if (_status != value) Debug.Log("[InternetReachabilityVerifier] status: " + value);
            _status = value;
            Apply();
        }
    }

    void Awake()
    {
        _instance = this;
        Apply();
    }

    /// <summary>Only an offline device reports not reachable; a pending or failed check still has a network.</summary>
    void Apply()
    {
        Application.reachability = _status == Status.Offline ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
    }
}
