/*
 * Each frame, checks whether four singletons exist and, once they all do, loads the next scene in
 * build order.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SingletonManager : MonoBehaviour
{
	private void Update()
	{
		if (MatchmakingSystem.Singleton && GameLobby.Singleton && ErrorMessage.Singleton && Unity.Netcode.NetworkManager.Singleton)
		{
			SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
		}
	}
}
