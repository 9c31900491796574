using UnityEngine;

/// <summary>
/// Implemented by components that write and read their state via a PhotonView.
/// </summary>
public interface IPunObservable
{
    /// <summary>
    /// Called for both writing and reading, and values must be read in the same order they were
    /// written.
    /// </summary>
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

/// <summary>
/// Replaces the default instantiation and destruction of networked GameObjects, e.g. to pool them.
/// </summary>
public interface IPunPrefabPool
{
    GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);

    void Destroy(GameObject gameObject);
}
