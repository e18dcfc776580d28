/*
 * Loads the world map scene through the SceneManager's LoadWorldMap method.
 */
using UnityEngine;

public class MainMenuControl : MonoBehaviour
{

	
	public void LoadWorldMap()
	{
		SceneManager.LoadWorldMap();
	}

}
