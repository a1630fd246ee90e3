/*
 * Lets any peer ask the server to change scene; the host then loads it through Netcode, replacing
 * the current scene.
 */
using UnityEngine;
using Unity.Netcode;
using UnityEngine.SceneManagement;

public class SceneManagerScript : NetworkBehaviour
{
    [ServerRpc(RequireOwnership = false)]
    public void LoadSceneServerRpc(string sceneName)
    {
        if (IsHost)
        {
            NetworkManager.Singleton.SceneManager.LoadScene(sceneName, LoadSceneMode.Single);
        }
        
    }
}
